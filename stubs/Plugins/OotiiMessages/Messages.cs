// Stand-in for ootii's message dispatcher (com.ootii.Messages): the project only names the namespace in using lines and
// uses none of its types, so it holds no API.
namespace com.ootii.Messages
{
    internal static class MessagesNamespace { }
}
