/*
 * Handles '.mgc' files. Its empty Criteria matches every path, and each operation returns true, so
 * the manager treats them as handled. It also defines MeshFrame, an editor action keyed by file
 * name, and a lazily built batch for those actions.
 */
using System.Linq;
using PRIBEVAN.Sorting;
using UnityEngine;

namespace PRIBEVAN
{
    public class MeshFramePostProcessor : BaseFileTypePostProcessor
    {
        public override string Criteria
        {
            get { return string.Empty; }
        }

        public override string Extension
        {
            get { return ".mgc"; }
        }

        public class MeshFrame : IEditorAction
        {
            public MeshFrame(string postProcessPath)
            {
                SourceFile = new PathUtil(postProcessPath);
                // ID is PathUtil.Filename, the segment before the last dot, so
                // 'Assets/Meshes/hero.mgc' gives 'hero'; frames with the same name in different
                // folders therefore share an ID.
                ID = SourceFile.Filename;
            }

            public PathUtil SourceFile { get; private set; }

            #region IEditorAction Implementation

            public string ID { get; private set; }

            public bool Process()
            {
                return true;
            }

            #endregion
        }

        private BatchedEditorAction batchedMeshActions;

        private BatchedEditorAction BatchedMeshActions
        {
            get
            {
                if (batchedMeshActions != null)
                {
                    return batchedMeshActions;
                }
                
                // Built on first access only; the callback calls Process on the frame it receives
                // and ignores the list of remaining frames.
                batchedMeshActions = new BatchedEditorAction("MeshFrame", 
                    (meshFrame, remainingMeshFrames) =>
                    {
                        meshFrame.Process();
                    }
                    , BatchedEditorAction.ProcessingType.LoadingBar);

                // The completion handler attached here has an empty body.
                batchedMeshActions.OnCompleteAll += () =>
                    {
                    };

                return batchedMeshActions;
            }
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
