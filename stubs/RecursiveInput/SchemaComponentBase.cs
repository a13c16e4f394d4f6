// Replacement for the schema-form library: a node of a form schema and the form data built from it.
using Newtonsoft.Json.Linq;
using Velranex.RecursiveInput.Models.AbstractBases;

namespace Velranex.RecursiveInput.Models.AbstractBases
{
    /// <summary>One node of a form schema: a leaf is one text field, a node with children a group.</summary>
    public class SchemaComponentBase
    {
        public string Name { get; set; } = string.Empty;

        public string? Label { get; set; }

        public bool Required { get; set; }

        public string? Value { get; set; }

        public List<SchemaComponentBase>? Children { get; set; }
    }
}

namespace Velranex.RecursiveInput.Implementation.Helpers
{
    public static class SchemaJsonObjectConverter
    {
        /// <summary>The entered values as a JSON object, nested like the schema.</summary>
        public static JObject CreateInstanceDataFromSchema(SchemaComponentBase schema) =>
            schema.Children is { Count: > 0 } children
                ? new JObject(children.Select(child => new JProperty(child.Name, child.Children is { Count: > 0 } ? CreateInstanceDataFromSchema(child) : child.Value)))
                : new JObject(new JProperty(schema.Name, schema.Value));
    }
}
