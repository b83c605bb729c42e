/*
 * Bundles the processors that share one file extension, so the manager can find them by extension
 * and then filter them by Criteria. The constructor copies the given processors into the group's
 * own list.
 */
using System.Collections.Generic;

namespace PRIBEVAN
{
    public class PostProcessorGroup : IPostProcessorGroup
    {
        private List<IPostProcessor> _processors;
        private string _extension;

        /// <summary>
        /// Private, so a group can only be built through the constructor that takes an extension.
        /// </summary>
        private PostProcessorGroup()
        {
        }

        public PostProcessorGroup( string extension, params IPostProcessor[] processors )
        {
            // An empty extension is logged but still stored.
            Log.ErrorIf( "Editor", string.IsNullOrEmpty( extension ), "extension must be a valid file extension" );
            
            _extension = extension;
            _processors = new List<IPostProcessor>();

            // When IsNullOrEmpty reports the array, the group keeps an empty list and
            // HasCriteriaProcessors returns false.
            if ( processors.IsNullOrEmpty() ) {
                return;
            }

            foreach ( var post in processors ) {
                _processors.Add( post );
            }
        }

        #region GROUP INTERMEDIARY MEMBERS

        public string Criteria
        {
            get { return string.Empty; }
        }

        #endregion

        #region Properties

        public string Extension
        {
            get { return _extension; }
        }

        public IEnumerable<IPostProcessor> CriteriaProcessors
        {
            get { return _processors; }
        }

        #endregion

        #region Public Methods

        public bool HasCriteriaProcessors()
        {
            return !_processors.IsNullOrEmpty();
        }

        #endregion
    }
}
