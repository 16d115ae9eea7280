// Stand-in for the SimpleJSON library: JSON.Parse, over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // An empty or unreadable reply (an offline request, an error page) gives a node that is
        // missing everywhere, so callers can still ask it for ["message"] and compare it to null.
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return new JSONNode(null);
            }
            try
            {
                return new JSONNode(System.Text.Json.Nodes.JsonNode.Parse(aJSON));
            }
            catch (JsonException)
            {
                return new JSONNode(null);
            }
        }
    }
}
