/*
 * Checks that World.Start leaves eleven IService MonoBehaviours in the Setup state. It also checks
 * that OnGameLoaded fires exactly once both for a behaviour created inside the start callback and
 * for one created after the start returns.
 */
using System.Linq;
using PRIBEVAN;
using UnityEngine;
using Xunit;

public class StartTests
{
    public class Probe : ManagedBehaviour
    {
        public int Loaded;
        protected override void OnGameLoaded() { Loaded++; }
    }

    [Fact]
    public void StartSetsUpEveryServiceAndPulsesGameLoadedToEarlyAndLateBehaviours()
    {
        Probe early = null;
        World.Start(null, () => early = new GameObject("Early").AddComponent<Probe>());

        var services = Object.FindObjectsOfType<MonoBehaviour>().OfType<IService>().ToList();
        Assert.Equal(11, services.Count);
        Assert.All(services, s => Assert.Equal(ServiceState.Setup, s.State));

        var late = new GameObject("Late").AddComponent<Probe>();
        UnityStandIn.RunFrames(3);
        Assert.Equal(1, early.Loaded);
        Assert.Equal(1, late.Loaded);
        Assert.Empty(UnityStandIn.Exceptions);
    }
}
