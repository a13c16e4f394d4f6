// Stand-in for the platform's query object: it collects filters, sort, offset and limit, and applies itself to an in-memory sequence because the platform's database is not here.
using System.Collections;
using System.Reflection;

namespace Velranex.Core.Models.Technical.Query;

public enum FilterType
{
    EQUAL,
    ANY,
    CONTAINS,
    ARRAY_CONTAIN,
    LIKE,
    In,
    FullTextSearch
}

public class QueryObject
{
    public List<(string Name, object? Value, FilterType Type)> Filters { get; } = new();

    /// <summary>Property name and direction ("asc" or "desc"); an empty name leaves the order as it is.</summary>
    public (string Name, string Direction) Sort { get; set; }

    public int Offset { get; set; }

    public int? Limit { get; set; }

    public static QueryObject CreateNew() => new();

    /// <summary>Builds a query from the parts a data grid supplies: filters keyed by property name, each as (filter type, value).</summary>
    public static QueryObject FromBasicParts(Dictionary<string, IEnumerable<(string, string)>> filters, (string, string) sort = default, int offset = 0, int limit = 0)
    {
        var query = new QueryObject { Sort = sort, Offset = offset, Limit = limit > 0 ? limit : null };
        foreach (var (name, parts) in filters)
        {
            foreach (var (type, value) in parts)
            {
                query.AddFilter(name, value, Enum.Parse<FilterType>(type));
            }
        }

        return query;
    }

    public QueryObject AddFilter(string name, object? value, FilterType type = FilterType.EQUAL)
    {
        Filters.Add((name, value, type));
        return this;
    }

    public QueryObject AddLimit(int limit)
    {
        Limit = limit;
        return this;
    }

    /// <summary>The items that pass every filter, without sort, offset or limit (for counts).</summary>
    public IEnumerable<T> ApplyFilters<T>(IEnumerable<T> source) =>
        source.Where(item => Filters.All(f => Matches(Read(item, f.Name), f.Value, f.Type)));

    /// <summary>Filters, sorts, then takes the page that offset and limit describe.</summary>
    public IEnumerable<T> Apply<T>(IEnumerable<T> source)
    {
        var items = ApplyFilters(source);
        if (!string.IsNullOrEmpty(Sort.Name))
        {
            items = Sort.Direction.StartsWith("desc", StringComparison.OrdinalIgnoreCase)
                ? items.OrderByDescending(x => Read(x, Sort.Name))
                : items.OrderBy(x => Read(x, Sort.Name));
        }

        items = items.Skip(Offset);
        return Limit is { } limit ? items.Take(limit) : items;
    }

    private static object? Read(object? item, string name) =>
        item?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(item);

    private static bool Matches(object? property, object? value, FilterType type)
    {
        switch (type)
        {
            case FilterType.LIKE or FilterType.FullTextSearch or FilterType.CONTAINS when property is string text:
                return text.Contains(value?.ToString() ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            case FilterType.CONTAINS or FilterType.ARRAY_CONTAIN:
                return property is IEnumerable list && list.Cast<object?>().Any(x => Equals(x, value));
            case FilterType.ANY or FilterType.In when value is IEnumerable values and not string:
                return values.Cast<object?>().Any(x => Equals(x, property));
            case FilterType.LIKE or FilterType.FullTextSearch:
                return false;
            default:
                return Equals(property, value);
        }
    }
}
