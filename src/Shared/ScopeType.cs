namespace Velranex.CustomOperation.Shared;

/// <summary>Whom an operation is run for: the user or the persons related to the user.</summary>
public enum ScopeType
{
    Own,
    Related
}
