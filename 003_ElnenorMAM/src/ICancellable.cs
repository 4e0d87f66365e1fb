/*
 * Declares the single Cancel method that both file trimmer interfaces inherit.
 */
namespace Elnenor.MAM
{
    public interface ICancellable
    {
        void Cancel();
    }

}
