/*
 * Covers '.asset' files. Its empty Criteria regex accepts every path, and all three operations
 * return true, so the manager counts them as processed and notifies subscribers.
 */
namespace PRIBEVAN
{
    public class UnityAssetPostProcessor : BaseFileTypePostProcessor
    {
        public override string Criteria
        {
            get { return string.Empty; }
        }

        public override string Extension
        {
            get { return ".asset"; }
        }

        #region IPostProcessor Implementation

        public override bool OnAddOrUpdate(string path)
        {
            return true;
        }

        public override bool OnDelete(string path)
        {
            return true;
        }

        public override bool OnMove(string from, string to)
        {
            return true;
        }

        #endregion
    }
}
