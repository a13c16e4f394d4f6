/*
 * Tests the service's partial update and the failure path for ids that do not exist, reading
 * stored values back through GetById.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velranex.CustomOperation.Models;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class ServiceTests : PluginContext
{
    [Fact]
    public async Task Update_writes_only_what_differs_within_the_bounds()
    {
        var stored = Create(new Operation { ActionId = "A", Name = "N", Description = "D" });
        // A JSON round trip gives an independent copy of the stored entry to act as the old state;
        // its description then differs from the stored one.
        var old = JsonConvert.DeserializeObject<Operation>(JsonConvert.SerializeObject(stored))!;
        old.Description = "seen";
        var changed = new Operation { EntryId = stored.EntryId, ActionId = "B", Name = "M", Description = "seen" };

        // With Name as the only included property, only Name is written; ActionId differs but is
        // left alone, and Description matches between old and changed, so the stored D stays.
        Assert.True(await Service.Update(stored.EntryId, old, changed, ["Name"], null, Responses.Add));
        Assert.Equal(("A", "M", "D"), await Read(stored.EntryId));

        changed.Name = "O";
        // Now Name is excluded instead: ActionId changes from A to B, Name keeps M, and
        // Description still matches old.
        Assert.True(await Service.Update(stored.EntryId, old, changed, null, ["Name"], Responses.Add));
        Assert.Equal(("B", "M", "D"), await Read(stored.EntryId));
    }

    [Fact]
    public async Task Unknown_ids_fail_with_a_message()
    {
        Assert.False(await Service.Update(9, new Operation(), new Operation { Name = "x" }, null, null, Responses.Add));
        Assert.False(await Service.Delete(9, Responses.Add));
        Assert.False(await Service.ExecuteCustomOperation(new ExecuteCustomOperation { OperationId = 9, FormData = new JObject() }, Responses.Add));

        // Every reported response carries the same failure message.
        Assert.All(Responses, x => Assert.Equal((false, "There is no custom operation 9."), (x.Success, x.Message)));
        Assert.Null(await Service.GetById(9));
    }

    private async Task<(string, string, string)> Read(int id)
    {
        var operation = (await Service.GetById(id))!;
        return (operation.ActionId, operation.Name, operation.Description);
    }
}
