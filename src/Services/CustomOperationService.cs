/*
 * Keeps custom operations in the shared CustomOperationStore and serves them to the UI. Every
 * access locks the store object, and all reads go through Read, which passes its result through
 * ObjectHelper.Clone before the lock is released. GetWithData fills the display lists through the
 * role and relationship type services. GetOwnRelated filters by the claims of the current
 * circuit's user. The write methods and ExecuteCustomOperation report through Respond, which calls
 * the callback and returns the same success flag; running an operation only looks it up and logs
 * it.
 */
using System.Globalization;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Technical;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.User;
using Velranex.Core.Models.UserRelationship;
using Velranex.Core.Shared.Helpers;
using Velranex.CustomOperation.Interfaces;
using Velranex.CustomOperation.Models;

namespace Velranex.CustomOperation.Services;

/// <inheritdoc />
public class CustomOperationService(
    CustomOperationStore store,
    IUserRoleService roleService,
    IUserRelationshipTypeService relationshipTypeService,
    AuthenticationStateProvider authenticationStateProvider,
    ILogger<CustomOperationService> logger) : ICustomOperationService
{
    /// <summary>
    /// Gives null when no stored operation has this EntryId.
    /// </summary>
    public Task<Models.CustomOperation?> GetById(int id) =>
        Task.FromResult(Read(operations => operations.FirstOrDefault(x => x.EntryId == id)));

    public async Task<List<Models.CustomOperation>> GetWithData(QueryObject query)
    {
        var operations = Read(items => query.Apply(items).ToList());
        // Role identifiers of all operations in the result are collected and deduplicated, so each
        // service is asked once with an In filter. For example, Roles ["a"] and ["a","b"] give one
        // query for ["a","b"].
        var roles = await roleService.Get(QueryObject.CreateNew()
            .AddFilter(nameof(UserRole.Identifier), operations.SelectMany(x => x.Roles ?? []).Distinct().ToList(), FilterType.In));
        // Included and excluded relationship type ids are fetched together and split again per
        // operation below.
        var types = await relationshipTypeService.Get(QueryObject.CreateNew()
            .AddFilter(nameof(UserRelationshipType.EntryId), operations.SelectMany(x => (x.RelationshipTypeIds ?? []).Concat(x.NoRelationshipTypeIds ?? [])).Distinct().ToList(), FilterType.In));
        foreach (var operation in operations)
        {
            // The `?? false` makes an operation whose id list is null get an empty list here, not
            // null.
            operation.UserRoles = roles.Where(x => operation.Roles?.Contains(x.Identifier) ?? false).ToList();
            operation.RelationshipTypes = types.Where(x => operation.RelationshipTypeIds?.Contains(x.EntryId) ?? false).ToList();
            operation.NoRelationshipTypes = types.Where(x => operation.NoRelationshipTypeIds?.Contains(x.EntryId) ?? false).ToList();
        }

        return operations;
    }

    /// <summary>
    /// Counts with ApplyFilters rather than Apply, matching the interface's count of operations
    /// that pass the query's filters whatever page is shown.
    /// </summary>
    public Task<long> GetCount(QueryObject query) =>
        Task.FromResult(Read(operations => (long)query.ApplyFilters(operations).Count()));

    /// <summary>
    /// The filter lets an operation through only if every target is met. Null or empty Roles and
    /// RelationshipTypeIds do not restrict. An empty NoRelationshipTypeIds excludes nobody.
    /// ValidStudentId restricts only when true. The query is applied before the result is ordered
    /// by OrderNumber.
    /// </summary>
    public async Task<List<Models.CustomOperation>> GetOwnRelated(QueryObject query)
    {
        var user = (await authenticationStateProvider.GetAuthenticationStateAsync()).User;
        var roles = user.FindAll(ClaimTypes.Role).Select(x => x.Value).ToList();
        // int.Parse throws on a relationship type claim that is not an invariant-culture integer,
        // which fails the whole call.
        var relationshipTypeIds = user.FindAll(VelranexClaimTypes.RelationshipType).Select(x => int.Parse(x.Value, CultureInfo.InvariantCulture)).ToList();
        var validStudentId = user.HasClaim(VelranexClaimTypes.ValidStudentId, "true");
        // With a null age the lifted comparisons are false: for MinimumPersonsAge 18, null >= 18
        // is false.
        int? age = DateTime.TryParse(user.FindFirst(ClaimTypes.DateOfBirth)?.Value, CultureInfo.InvariantCulture, out var birthDate)
            ? AgeOn(birthDate, DateTime.Today)
            : null;

        // A target that is not set does not restrict; without a birth date no age bound is met.
        return Read(operations => query.Apply(operations.Where(x =>
                (x.Roles is not { Count: > 0 } || x.Roles.Intersect(roles).Any()) &&
                (x.MinimumPersonsAge is null || age >= x.MinimumPersonsAge) &&
                (x.MaximumPersonsAge is null || age <= x.MaximumPersonsAge) &&
                (x.ValidStudentId != true || validStudentId) &&
                (x.RelationshipTypeIds is not { Count: > 0 } || x.RelationshipTypeIds.Intersect(relationshipTypeIds).Any()) &&
                (x.NoRelationshipTypeIds is null || !x.NoRelationshipTypeIds.Intersect(relationshipTypeIds).Any())))
            .OrderBy(x => x.OrderNumber)
            .ToList());
    }

    public Task<Models.CustomOperation?> Create(Models.CustomOperation item, Action<ServiceResponse> callback)
    {
        // The clone is what gets stored and numbered; any EntryId on item is overwritten.
        var created = ObjectHelper.Clone(item);
        lock (store)
        {
            // LastEntryId only grows, so ids start at 1 and are not reused: after creating 1, 2
            // and 3 and deleting 3, the next id is 4.
            created.EntryId = ++store.LastEntryId;
            store.Operations.Add(created);
        }

        // Creation has no failure path, so the callback always gets success.
        Respond(callback, true, null);
        return Task.FromResult<Models.CustomOperation?>(ObjectHelper.Clone(created));
    }

    public Task<bool> Update(int id, Models.CustomOperation oldValue, Models.CustomOperation newValue, List<string>? includedProperties,
        List<string>? excludedProperties, Action<ServiceResponse> callback)
    {
        lock (store)
        {
            var stored = store.Operations.FirstOrDefault(x => x.EntryId == id);
            // An unknown id iterates an empty array, so nothing is written and the result is
            // false.
            foreach (var property in stored is null ? [] : typeof(Models.CustomOperation).GetProperties())
            {
                // With includedProperties null every property is considered. A name in both lists
                // is skipped, since the exclusion wins.
                if ((includedProperties is not null && !includedProperties.Contains(property.Name)) || (excludedProperties?.Contains(property.Name) ?? false))
                {
                    continue;
                }

                // Values are compared as JSON, so lists and dictionaries count as equal when their
                // content is. EntryId is compared like any other property.
                var newJson = JsonConvert.SerializeObject(property.GetValue(newValue));
                if (JsonConvert.SerializeObject(property.GetValue(oldValue)) != newJson)
                {
                    // The stored property gets a value deserialized from newValue's JSON, not
                    // newValue's own reference.
                    property.SetValue(stored, JsonConvert.DeserializeObject(newJson, property.PropertyType));
                }
            }

            // The callback runs while the store is locked, so a slow callback holds back every
            // other access to the store.
            return Task.FromResult(Respond(callback, stored is not null, id));
        }
    }

    public Task<bool> Delete(int id, Action<ServiceResponse> callback)
    {
        lock (store)
        {
            // RemoveAll reports how many entries matched; zero means the id was unknown and gives
            // failure.
            return Task.FromResult(Respond(callback, store.Operations.RemoveAll(x => x.EntryId == id) > 0, id));
        }
    }

    public async Task<bool> ExecuteCustomOperation(ExecuteCustomOperation execution, Action<ServiceResponse> callback)
    {
        var operation = await GetById(execution.OperationId);
        if (operation is not null)
        {
            // The platform's action runner is not part of this plug-in: the run is logged.
            logger.LogInformation("Custom operation {OperationId} runs action {ActionId} with parameters {ActionParameters} and form data {FormData}",
                operation.EntryId, operation.ActionId, JsonConvert.SerializeObject(operation.ActionParameters), execution.FormData?.ToString(Formatting.None));
        }

        // Success depends only on whether the operation exists; the log call cannot make it fail.
        return Respond(callback, operation is not null, execution.OperationId);
    }

    /// <summary>
    /// The clone is taken inside the lock, so it reads the stored objects while no write can change
    /// them.
    /// </summary>
    private T Read<T>(Func<List<Models.CustomOperation>, T> read)
    {
        lock (store)
        {
            return ObjectHelper.Clone(read(store.Operations));
        }
    }

    private static bool Respond(Action<ServiceResponse> callback, bool success, int? id)
    {
        // A failure message names the id, e.g. "There is no custom operation 7." On success the
        // message is null, so Create's null id is never shown.
        callback(new ServiceResponse { Success = success, Message = success ? null : $"There is no custom operation {id}." });
        return success;
    }

    private static int AgeOn(DateTime birthDate, DateTime day)
    {
        var age = day.Year - birthDate.Year;
        // Whole years. When this year's birthday is still ahead of day, shifting day back by the
        // year difference lands before the birth date, and one year is dropped. For example, a
        // year difference of 24 with the birthday one day later gives 23.
        return birthDate.Date > day.AddYears(-age) ? age - 1 : age;
    }
}
