// Stand-in for TaskEx of the async targeting pack, which no registry here serves: each call is
// handed on to Task.Run or Task.Delay.
namespace System.Threading.Tasks
{
    internal static class TaskEx
    {
        public static Task Run(Action action) => Task.Run(action);

        public static Task Run(Action action, CancellationToken cancellationToken) => Task.Run(action, cancellationToken);

        public static Task<T> Run<T>(Func<T> function) => Task.Run(function);

        public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken) => Task.Delay(millisecondsDelay, cancellationToken);
    }
}
