/// <summary>
/// Contract for singletons that gives each one a shutdown callback.
/// </summary>
public interface ISingleton
{
    void OnShutdown();
}
