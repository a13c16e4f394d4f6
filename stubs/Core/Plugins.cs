// Stand-in for the platform's plug-in containers: model plug-ins come from DI, UI plug-ins from what other plug-ins register with UIPluginContainer.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Velranex.Core.Interfaces.Plugin
{
    /// <summary>Adds a plug-in's data to each loaded page of models.</summary>
    public interface IModelPlugin<T>
    {
        Task AddPluginDataToModel(IEnumerable<T> models);
    }

    public interface IModelPluginContainer
    {
        IReadOnlyList<IModelPlugin<T>> QueryModelPlugin<T>();
    }

    public class ModelPluginContainer(IServiceProvider services) : IModelPluginContainer
    {
        public IReadOnlyList<IModelPlugin<T>> QueryModelPlugin<T>() => services.GetServices<IModelPlugin<T>>().ToList();
    }
}

namespace Velranex.Core.Views.Plugin
{
    public static class UIPluginContainer
    {
        private static readonly List<object> plugins = new();

        public static void Register(object plugin)
        {
            lock (plugins)
            {
                plugins.Add(plugin);
            }
        }

        public static IReadOnlyList<TPlugin> QueryUIPlugin<TModel, TPlugin>()
        {
            lock (plugins)
            {
                return plugins.OfType<TPlugin>().ToList();
            }
        }
    }

    /// <summary>Adds a field to a model's edit dialog; it gets the edited model and whether the dialog only views it.</summary>
    public abstract class UIDialogFormFieldPluginBase<T>
    {
        public abstract RenderFragment FormFieldRenderer((T Data, bool IsViewing) context);
    }

    /// <summary>Adds content to a model's cell in a data grid.</summary>
    public abstract class UIShowDataPluginBase<T>
    {
        public abstract RenderFragment ShowDataRenderer(T data);
    }
}

namespace Velranex.Core.Views.Plugin.DataGrid
{
    /// <summary>Adds a filter field to a model's data grid; the selection is reported through SelectElementIdChanged.</summary>
    public abstract class UIDataGridFilterFieldPluginBase<T>
    {
        public EventCallback<int?> SelectElementIdChanged { get; set; }

        public abstract RenderFragment FilterFieldRenderer(int? selectedElementId);
    }
}
