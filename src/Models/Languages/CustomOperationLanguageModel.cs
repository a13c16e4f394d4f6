/*
 * Holds the plug-in's English UI texts as property defaults, grouped in nested classes so a text
 * is reached by a path such as Components.CustomOperationManager.Scope. The initializers make a
 * newly constructed instance complete, with every text and nested group already set.
 */
namespace Velranex.CustomOperation.Models.Languages;

/// <summary>The plug-in's texts, in English.</summary>
public class CustomOperationLanguageModel
{
    /// <summary>
    /// Label of the command that runs an operation.
    /// </summary>
    public string Execute { get; set; } = "Execute";

    /// <summary>
    /// Initialized so that paths through Components work on a new instance without null checks.
    /// </summary>
    public ComponentsModel Components { get; set; } = new();

    public class ComponentsModel
    {
        public CustomOperationManagerModel CustomOperationManager { get; set; } = new();
    }

    /// <summary>
    /// Texts of the operation manager. Some are named after CustomOperation properties; others,
    /// such as Targets, AgeRange, DisplayData or ActionData, match no property of CustomOperation.
    /// </summary>
    public class CustomOperationManagerModel
    {
        public string CustomOperation { get; set; } = "Custom operations";
        public string Identifier { get; set; } = "Id";
        public string Action { get; set; } = "Action";
        public string ActionData { get; set; } = "Action";
        public string ActionType { get; set; } = "Action type";
        public string ActionParameters { get; set; } = "Parameters";
        public string SystemActionType { get; set; } = "System action type";
        public string UiActionData { get; set; } = "UI action";
        public string UiActionType { get; set; } = "UI action type";
        public string Targets { get; set; } = "Targets";
        public string Scope { get; set; } = "Scope";
        public string MinimumPersonsAge { get; set; } = "Minimum age";
        public string MaximumPersonsAge { get; set; } = "Maximum age";
        public string AgeRange { get; set; } = "Age range";
        public string ValidStudentId { get; set; } = "Valid student id";
        /// <summary>
        /// The sentence form of ValidStudentId, beside the short label above it.
        /// </summary>
        public string MustValidStudentId { get; set; } = "Valid student id required";
        public string Roles { get; set; } = "Roles";
        public string RelationshipTypeIds { get; set; } = "Relationship types";
        public string NoRelationshipTypeIds { get; set; } = "Excluded relationship types";
        public string DisplayData { get; set; } = "Display";
        public string Language { get; set; } = "Languages";
        public string ShortName { get; set; } = "Short name";
        public string Name { get; set; } = "Name";
        public string Description { get; set; } = "Description";
        public string DisplayType { get; set; } = "Display type";
        public string OrderNumber { get; set; } = "Order";
        public string Icon { get; set; } = "Icon";
        public string Data { get; set; } = "Form";
        public string FormSchema { get; set; } = "Form schema (JSON)";
    }
}
