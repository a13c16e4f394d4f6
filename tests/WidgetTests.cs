/*
 * Tests which custom operations the signed-in user gets, through both the widget's links and the
 * service's GetOwnRelated. Each operation's roles, age bounds, student flag and relationship types
 * are matched against the user. The expected sets show that the configured user has role member
 * but not admin, an age from 21 to 29, a valid student id, and relationship type 1 but not 2.
 */
using Bunit;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Shared.UI;
using Velranex.CustomOperation.Views.Widgets;
using Xunit;
using Operation = Velranex.CustomOperation.Models.CustomOperation;

namespace Velranex.CustomOperation.Tests;

public class WidgetTests : PluginContext
{
    [Fact]
    public void Widget_lists_the_users_desktop_operations_as_links_in_order()
    {
        // With no entries the widget renders no links.
        Assert.Empty(RenderInLayout<CustomOperationWidget>().FindAll("a"));

        var second = Create(new Operation { Name = "Second", OrderNumber = 2 });
        var first = Create(new Operation { Name = "First", OrderNumber = 1, Icon = "<circle r=\"5\"/>" });
        // Admins only and On mobile are left out, because the user lacks admin and the widget
        // lists desktop entries.
        Create(new Operation { Name = "Admins only", Roles = ["admin"] });
        Create(new Operation { Name = "On mobile", DisplayType = UIDisplayType.Mobile });

        var links = RenderInLayout<CustomOperationWidget>().WaitForElements("a.mud-nav-link");

        // Links follow OrderNumber rather than creation order and point to the operation page by
        // id.
        Assert.Equal(["First", "Second"], links.Select(x => x.TextContent.Trim()));
        Assert.Equal([$"./custom_operation/{first.EntryId}", $"./custom_operation/{second.EntryId}"], links.Select(x => x.GetAttribute("href")));
    }

    [Fact]
    public async Task Own_related_operations_follow_each_target()
    {
        // Created in the order in which GetOwnRelated must return them.
        var listed = new[]
        {
            Create(new Operation { Name = "No targets" }),
            Create(new Operation { Name = "Member", Roles = ["admin", "member"] }),
            Create(new Operation { Name = "From 18", MinimumPersonsAge = 18, MaximumPersonsAge = 99 }),
            Create(new Operation { Name = "Students", ValidStudentId = true }),
            Create(new Operation { Name = "Parents", RelationshipTypeIds = [1] }),
            Create(new Operation { Name = "Not children", NoRelationshipTypeIds = [2] })
        };
        Create(new Operation { Name = "Admin", Roles = ["admin"] });
        Create(new Operation { Name = "From 30", MinimumPersonsAge = 30 });
        Create(new Operation { Name = "Up to 20", MaximumPersonsAge = 20 });
        Create(new Operation { Name = "Children", RelationshipTypeIds = [2] });
        Create(new Operation { Name = "Not parents", NoRelationshipTypeIds = [1] });
        Create(new Operation { Name = "Mobile", DisplayType = UIDisplayType.Mobile });

        var own = await Service.GetOwnRelated(QueryObject.CreateNew().AddFilter("DisplayType", UIDisplayType.Desktop));

        Assert.Equal(listed.Select(x => x.Name), own.Select(x => x.Name));
    }

    [Fact]
    public async Task Without_birth_date_or_student_id_the_user_misses_those_bounds()
    {
        // bUnit's test authorization replaces the configured user with one that holds only a name
        // and the role member.
        AddAuthorization().SetAuthorized("Other").SetRoles("member");
        Create(new Operation { Name = "Adults", MinimumPersonsAge = 18 });
        Create(new Operation { Name = "Students", ValidStudentId = true });
        // ValidStudentId false sets no condition, while true requires the student claim.
        Create(new Operation { Name = "Everyone", ValidStudentId = false });

        var own = await Service.GetOwnRelated(QueryObject.CreateNew());

        Assert.Equal(["Everyone"], own.Select(x => x.Name));
    }
}
