using Velranex.Core.Models.User;
using Velranex.Core.Models.UserRelationship;
using Velranex.Core.Shared.UI;
using Velranex.CustomOperation.Shared;
using Velranex.RecursiveInput.Models.AbstractBases;

namespace Velranex.CustomOperation.Models;

/// <summary>
/// An operation that users can run: a system action with its parameters, an optional input form, an optional UI
/// action after the run, whom it targets and how it is shown.
/// </summary>
public class CustomOperation
{
    public int EntryId { get; set; }

    /// <summary>The system action to run.</summary>
    public string ActionId { get; set; } = string.Empty;

    public Dictionary<string, string>? ActionParameters { get; set; }

    /// <summary>The UI action after a successful run, e.g. RedirectToPage.</summary>
    public string? UiActionType { get; set; }

    public Dictionary<string, string>? UiActionParameters { get; set; }

    public ScopeType Scope { get; set; }

    public int? MinimumPersonsAge { get; set; }

    public int? MaximumPersonsAge { get; set; }

    public bool? ValidStudentId { get; set; }

    /// <summary>Role identifiers; the operation targets users with one of them.</summary>
    public List<string>? Roles { get; set; }

    /// <summary>The roles of <see cref="Roles"/>, loaded for display.</summary>
    public List<UserRole>? UserRoles { get; set; }

    public List<int>? RelationshipTypeIds { get; set; }

    public List<UserRelationshipType>? RelationshipTypes { get; set; }

    /// <summary>Relationship types that exclude a user.</summary>
    public List<int>? NoRelationshipTypeIds { get; set; }

    public List<UserRelationshipType>? NoRelationshipTypes { get; set; }

    /// <summary>Tags that other plug-ins attach.</summary>
    public List<int>? TagIds { get; set; }

    public string ShortName { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public UIDisplayType DisplayType { get; set; }

    public int OrderNumber { get; set; }

    /// <summary>SVG markup.</summary>
    public string? Icon { get; set; }

    /// <summary>The input form that a run asks for.</summary>
    public SchemaComponentBase? FormSchema { get; set; }
}
