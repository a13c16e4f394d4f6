namespace Velranex.CustomOperation.Services;

/// <summary>
/// The custom operations of the running host, kept in memory and shared by every circuit (the platform's storage
/// is not part of this plug-in). Registered as a singleton; CustomOperationService locks it.
/// </summary>
public class CustomOperationStore
{
    internal List<Models.CustomOperation> Operations { get; } = new();

    internal int LastEntryId { get; set; }
}
