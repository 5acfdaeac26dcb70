// Stand-in for ReactiveMarbles.ObservableEvents.NullEvents, the type that the ReactiveMarbles.ObservableEvents
// source generator emits beside its output and that the committed output (ReactiveMarbles.ObservableEvents.cs)
// returns from its fallback Events<T>() overload. Written from that caller: an empty value with no events.
namespace ReactiveMarbles.ObservableEvents
{
    /// <summary>
    /// What Events() gives for a type that has no event wrapper: it has no members.
    /// </summary>
    internal struct NullEvents
    {
    }
}
