// Stand-in for Unity's JsonUtility (engine not available here): System.Text.Json over public fields only.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = Make();

        static JsonSerializerOptions Make()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ti =>
            {
                if (ti.Kind != JsonTypeInfoKind.Object) return;
                for (int i = ti.Properties.Count - 1; i >= 0; i--)
                    if (!(ti.Properties[i].AttributeProvider is FieldInfo)) ti.Properties.RemoveAt(i);
            });
            // Only public fields are bound, unlike Unity's JsonUtility, which also fills private
            // fields marked SerializeField.
            return new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
        }

        public static T FromJson<T>(string json) =>
            string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, plain);
    }
}
