/*
 * Callbacks for reporting a task's start, integer progress, completion or error.
 */
namespace CoreBluetooth.Interfaces
{
    public interface INotify
    {
        void Start();

        void Error();

        void Update(int progress);

        void Done();
    }
}
