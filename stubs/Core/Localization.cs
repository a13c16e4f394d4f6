// Stand-in for the platform's localization: language models answer with their English defaults, and stored values are shown as they are.
using System.Globalization;

namespace Velranex.Core.Interfaces.Services
{
    public interface ILocalizationService
    {
        string GetString<TLanguageModel>(Func<TLanguageModel, string> selector) where TLanguageModel : new();

        string GetString(string? value);

        string GetEnumAsString<TLanguageModel, TEnum>(TEnum value) where TEnum : struct, Enum;

        CultureInfo ChoseLanguage();

        string GetLanguageFlagImagePath();
    }

    public class LocalizationService : ILocalizationService
    {
        public string GetString<TLanguageModel>(Func<TLanguageModel, string> selector) where TLanguageModel : new() =>
            selector(new TLanguageModel());

        public string GetString(string? value) => value ?? string.Empty;

        public string GetEnumAsString<TLanguageModel, TEnum>(TEnum value) where TEnum : struct, Enum => value.ToString();

        public CultureInfo ChoseLanguage() => CultureInfo.CurrentUICulture;

        /// <summary>The stand-in ships no flag images.</summary>
        public string GetLanguageFlagImagePath() => string.Empty;
    }
}

namespace Velranex.Core.Models.Language
{
    public class CoreLanguageModel
    {
        public GeneralModel General { get; set; } = new();

        public FilteringModel Filtering { get; set; } = new();

        public PopupsModel Popups { get; set; } = new();

        public class GeneralModel
        {
            public string Key { get; set; } = "Key";
            public string Value { get; set; } = "Value";
            public string Add { get; set; } = "Add";
            public string Actions { get; set; } = "Actions";
            public string Delete { get; set; } = "Delete";
            public string View { get; set; } = "View";
            public string Edit { get; set; } = "Edit";
            public string Save { get; set; } = "Save";
            public string Cancel { get; set; } = "Cancel";
            public string HasNotElement { get; set; } = "No entries";
            public string FormValidationErrorMessage { get; set; } = "Please check the form: a required field is empty or invalid.";
            public string RedirectionInProgress { get; set; } = "Redirecting…";
            public ThreeStateSelectModel ThreeStateSelect { get; set; } = new();
        }

        public class ThreeStateSelectModel
        {
            public string Yes { get; set; } = "Yes";
            public string No { get; set; } = "No";
        }

        public class FilteringModel
        {
            public string Filter { get; set; } = "Filter";
        }

        public class PopupsModel
        {
            public string ConfirmDeleteMessage { get; set; } = "Do you really want to delete this entry?";
            public string SuccessMessage { get; set; } = "Done.";
            public string CreateSuccessMessage { get; set; } = "Created.";
            public string EditSuccessMessage { get; set; } = "Saved.";
            public string DeleteSuccessMessage { get; set; } = "Deleted.";
        }
    }
}
