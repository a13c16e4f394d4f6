using Newtonsoft.Json.Linq;

namespace Velranex.CustomOperation.Models;

/// <summary>A request to run a custom operation with the data of its form.</summary>
public class ExecuteCustomOperation
{
    public int OperationId { get; set; }

    public JObject? FormData { get; set; }
}
