// Stand-in for the platform's shared models: service response, UI settings, users, roles, relationship types, display type and selection mode.
namespace Velranex.Core.Models.Technical
{
    public class ServiceResponse
    {
        public bool Success { get; set; }

        public string? Message { get; set; }
    }
}

namespace Velranex.Core.Models.UI
{
    public enum UiOperation
    {
        Create,
        View,
        Edit,
        Delete
    }

    /// <summary>Base of a plug-in's UI settings; the user's settings are keyed by plug-in name.</summary>
    public abstract class UiSettingsModel
    {
    }

    /// <summary>One section of a plug-in's UI settings: the operations the user may use there.</summary>
    public class UiSettingsSection
    {
        public List<UiOperation>? Operations { get; set; }
    }
}

namespace Velranex.Core.Models.User
{
    public class UserRole
    {
        public string Identifier { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;
    }

    /// <summary>The claim types the sign-in puts on the user beside name, role and birth date.</summary>
    public static class VelranexClaimTypes
    {
        public const string ValidStudentId = "velranex/valid_student_id";
        public const string RelationshipType = "velranex/relationship_type";
    }
}

namespace Velranex.Core.Models.UserRelationship
{
    public class UserRelationshipType
    {
        public int EntryId { get; set; }

        public string Name { get; set; } = string.Empty;
    }
}

namespace Velranex.Core.Shared.UI
{
    public enum UIDisplayType
    {
        Desktop,
        Mobile
    }
}

namespace Velranex.Core.Shared.General
{
    public enum VelranexSelectionMode
    {
        SingleSelection,
        MultiSelection
    }
}
