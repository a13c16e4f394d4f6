using Velranex.Core.Models.Technical;
using Velranex.Core.Models.Technical.Query;
using Velranex.CustomOperation.Models;

namespace Velranex.CustomOperation.Interfaces;

/// <summary>Stores custom operations and runs them. Each callback gets the outcome, success or failure.</summary>
public interface ICustomOperationService
{
    Task<Models.CustomOperation?> GetById(int id);

    /// <summary>The operations of the query, with the roles and relationship types of their ids loaded.</summary>
    Task<List<Models.CustomOperation>> GetWithData(QueryObject query);

    /// <summary>How many operations pass the query's filters.</summary>
    Task<long> GetCount(QueryObject query);

    /// <summary>The operations of the query that target the signed-in user, by order number.</summary>
    Task<List<Models.CustomOperation>> GetOwnRelated(QueryObject query);

    /// <returns>The created operation, or null.</returns>
    Task<Models.CustomOperation?> Create(Models.CustomOperation item, Action<ServiceResponse> callback);

    /// <summary>Writes the properties that differ between oldValue and newValue, within includedProperties when given and outside excludedProperties.</summary>
    Task<bool> Update(int id, Models.CustomOperation oldValue, Models.CustomOperation newValue, List<string>? includedProperties, List<string>? excludedProperties, Action<ServiceResponse> callback);

    Task<bool> Delete(int id, Action<ServiceResponse> callback);

    Task<bool> ExecuteCustomOperation(ExecuteCustomOperation execution, Action<ServiceResponse> callback);
}
