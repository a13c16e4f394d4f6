// Stand-in for the platform's user services: roles and relationship types come from the configuration (Velranex:Roles, Velranex:RelationshipTypes), and the sign-in signs each request in as the configured user (Velranex:User).
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.User;
using Velranex.Core.Models.UserRelationship;

namespace Velranex.Core.Interfaces.Services
{
    public interface IUserRoleService
    {
        Task<List<UserRole>> Get(QueryObject query);
    }

    public interface IUserRelationshipTypeService
    {
        Task<List<UserRelationshipType>> Get(QueryObject query);
    }

    public class UserRoleService(IConfiguration configuration) : IUserRoleService
    {
        public Task<List<UserRole>> Get(QueryObject query) =>
            Task.FromResult(query.Apply(configuration.GetSection("Velranex:Roles").Get<List<UserRole>>() ?? new()).ToList());
    }

    public class UserRelationshipTypeService(IConfiguration configuration) : IUserRelationshipTypeService
    {
        public Task<List<UserRelationshipType>> Get(QueryObject query) =>
            Task.FromResult(query.Apply(configuration.GetSection("Velranex:RelationshipTypes").Get<List<UserRelationshipType>>() ?? new()).ToList());
    }
}

namespace Velranex.Core.Services
{
    public class ConfiguredUserAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
    {
        public const string SchemeName = "VelranexUser";

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var user = configuration.GetSection("Velranex:User");
            var claims = new List<Claim> { new(ClaimTypes.Name, user["Name"] ?? "user") };
            claims.AddRange(user.GetSection("Roles").Get<string[]>()?.Select(x => new Claim(ClaimTypes.Role, x)) ?? []);
            claims.AddRange(user.GetSection("RelationshipTypeIds").Get<string[]>()?.Select(x => new Claim(VelranexClaimTypes.RelationshipType, x)) ?? []);
            if (user["BirthDate"] is { } birthDate)
            {
                claims.Add(new Claim(ClaimTypes.DateOfBirth, birthDate));
            }

            if (user.GetValue<bool>("ValidStudentId"))
            {
                claims.Add(new Claim(VelranexClaimTypes.ValidStudentId, "true"));
            }

            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
        }
    }
}
