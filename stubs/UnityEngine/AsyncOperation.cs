// Stand-in for the Unity engine: AsyncOperation and AssetBundleRequest, background work a coroutine can wait for.
namespace UnityEngine
{
    /// <summary>Background work; a coroutine yielding it resumes once it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        internal AsyncOperation(bool isDone)
        {
            _isDone = isDone;
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }
    }

    /// <summary>The loading of an asset from an AssetBundle.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal AssetBundleRequest(Object asset) : base(true)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }
}
