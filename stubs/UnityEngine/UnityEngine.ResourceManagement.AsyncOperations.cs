// Stand-in for Unity's async load handle: the load is already done.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public partial struct AsyncOperationHandle<T>
    {
        readonly T result;
        internal AsyncOperationHandle(T result) => this.result = result;
        public T WaitForCompletion() => result;
    }
}
