/*
 * Contract for pooled objects: a pooled flag plus push and pop callbacks.
 */
namespace Norvelia.Core.Shared.Utilities
{
    public interface IPooledObject
    {
        bool isPooled { get; set; }

        void OnPoppedFromPool();

        void OnPushedToPool();
    }
}
