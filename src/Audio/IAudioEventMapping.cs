/*
 * Named entry holding an audio event that can copy another entry.
 */
using PRIBEVAN.Storage;

namespace Audio
{
    public interface IAudioEventMapping : INamed
    {
        string AudioEvent { get; }

        void DeepCopy(IAudioEventMapping mapping);
        void Update(string defaultName);
    }
}
