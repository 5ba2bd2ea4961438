// Stand-in for the AndroidX libraries bound for Mono.Android (AppCompat, Core, Lifecycle): not the
// real AndroidX. Their activities are plain activities of the host.
namespace AndroidX.Lifecycle
{
    public sealed class Lifecycle
    {
        public enum State
        {
            Destroyed,
            Initialized,
            Created,
            Started,
            Resumed
        }

        public State CurrentState { get; internal set; } = State.Initialized;
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Core.App.ComponentActivity
    {
    }
}
