/*
 * Base for file-type processors. Subclasses supply Extension and a Criteria regex, Priority stays
 * 0 unless overridden, and the default handlers return false, so an operation left unhandled
 * raises no OnPostProcessed event.
 */
namespace PRIBEVAN
{
    public abstract class BaseFileTypePostProcessor : IPostProcessor, IPriority
    {
        public abstract string Criteria { get; }

        public abstract string Extension { get; }

        #region IPriority Implementation

        public virtual int Priority { get; private set; }

        #endregion

        #region IPostProcessor Implementation

        public virtual bool OnAddOrUpdate( string path )
        {
            return false;
        }

        public virtual bool OnDelete( string path )
        {
            return false;
        }

        public virtual bool OnMove( string from, string to )
        {
            return false;
        }

        #endregion
    }
}
