// Stand-in for the platform's data grid interface and column.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;

namespace Velranex.Core.Views.Components.DataGrid;

public interface IDataGrid<T>
{
    /// <summary>Reloads from the first page, for changed filters.</summary>
    Task RefreshData();

    /// <summary>Reloads the current page.</summary>
    Task RefreshPageData();
}

/// <summary>One column of a data grid: its title and the template of its cells. It renders nothing itself.</summary>
public class DataGridColumn<T> : ComponentBase
{
    [CascadingParameter] public List<DataGridColumn<T>> Columns { get; set; } = null!;

    [Parameter] public Expression<Func<T, object>>? Data { get; set; }

    [Parameter] public string? Title { get; set; }

    [Parameter] public RenderFragment<T>? CellTemplate { get; set; }

    protected override void OnInitialized() => Columns.Add(this);
}
