// Stand-in for the Galaretka manager API server, which can't be had here. It serves the routes of
// GalaretkaManagerUI.Services.IGalaretkaApi and no others: users kept in memory, JSON web tokens
// signed with the key from appsettings.json, and a Zomboid game server that is only a state in
// memory, no game.
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Text;
using System.Text.Json.Serialization;
using GalaretkaManagerShared.Enums;
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerShared.V1_0.ResponseModels;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var settings = builder.Configuration;
var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(settings["Jwt:Key"]!));

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    options.MapInboundClaims = false;
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        IssuerSigningKey = signingKey,
        RoleClaimType = "role",
        ClockSkew = TimeSpan.Zero,
    };
});
// A policy a rank, passed by that rank and every rank above it.
builder.Services.AddAuthorization(options =>
{
    foreach (var role in Enum.GetValues<UserRole>())
    {
        options.AddPolicy(role.ToString(), policy => policy.RequireRole(Enum.GetValues<UserRole>().Where(other => other >= role).Select(other => other.ToString())));
    }
});
builder.Services.AddCors(options => options.AddDefaultPolicy(policy => policy.WithOrigins(settings["UiOrigin"]!).AllowAnyHeader().AllowAnyMethod()));
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

var app = builder.Build();
app.UseCors();
app.UseAuthentication();
app.UseAuthorization();

var users = new ConcurrentDictionary<string, (string Password, UserRole Role)>();
users[settings["Root:UserName"]!] = (settings["Root:Password"]!, UserRole.Root);
// The game server is taken to be running when the stand-in starts.
var zomboidRunning = true;
var api = app.MapGroup("/api/v1.0");

api.MapPost("/token", (UserTokenRequest request) =>
{
    if (!users.TryGetValue(request.UserName, out var user) || user.Password != request.Password)
    {
        return Results.Unauthorized();
    }
    var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
    {
        Claims = new Dictionary<string, object> { ["name"] = request.UserName, ["role"] = user.Role.ToString() },
        Expires = DateTime.UtcNow.AddMinutes(settings.GetValue<double>("Jwt:LifetimeMinutes")),
        SigningCredentials = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256),
    });
    return Results.Ok(new GetTokenResponse { Token = token });
});

api.MapPost("/users/register", (RegisterUserRequest request) =>
    AddUser<RegisterUserResponse>(request.UserName, request.Password, UserRole.Normal));

// A signer grants only ranks below its own: Normal by anyone, Privilaged by Admin and up, Admin by Root.
api.MapPost("/users", (CreateUserRequest request, ClaimsPrincipal signer) =>
{
    var signerRole = Enum.Parse<UserRole>(signer.FindFirstValue("role")!);
    return signerRole > request.Role
        ? AddUser<CreateUserResponse>(request.UserName, request.Password, request.Role)
        : Refused<CreateUserResponse>($"A {signerRole} user may not grant {request.Role}");
}).RequireAuthorization(nameof(UserRole.Privilaged));

api.MapGet("/users", () => new GetUsersResponse
{
    Users = users.OrderBy(user => user.Key).Select(user => new UserDto { Name = user.Key, Role = user.Value.Role }).ToList()
}).RequireAuthorization(nameof(UserRole.Privilaged));

api.MapDelete("/users", ([FromBody] DeleteUserRequest request) => users.TryRemove(request.UserName, out _)
    ? Results.Ok(new DeleteUserResponse { Message = $"User {request.UserName} deleted" })
    : Refused<DeleteUserResponse>($"No user named {request.UserName}")).RequireAuthorization(nameof(UserRole.Admin));

api.MapPost("/zomboid/start", () => SwitchZomboid<StartZomboidResponse>(true)).RequireAuthorization(nameof(UserRole.Privilaged));
api.MapPost("/zomboid/kill", () => SwitchZomboid<KillZomboidResponse>(false)).RequireAuthorization(nameof(UserRole.Privilaged));

api.MapGet("/server/info", (bool useExternalIp, HttpContext context) =>
{
    var address = useExternalIp ? settings["ExternalIp"] : context.Connection.LocalIpAddress?.ToString();
    return new GetServerInfoResponse { Message = $"The Zomboid server is reached at {address} and is {(zomboidRunning ? "running" : "stopped")}" };
}).RequireAuthorization();

app.Run();

IResult AddUser<T>(string userName, string password, UserRole role) where T : BaseResponse, new()
{
    if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
    {
        return Refused<T>("A user needs a name and a password");
    }
    return users.TryAdd(userName, (password, role))
        ? Results.Ok(new T { Message = $"User {userName} created as {role}" })
        : Refused<T>($"User {userName} already exists");
}

IResult SwitchZomboid<T>(bool run) where T : BaseResponse, new()
{
    if (zomboidRunning == run)
    {
        return Refused<T>($"The Zomboid server is already {(run ? "running" : "stopped")}");
    }
    zomboidRunning = run;
    return Results.Ok(new T { Message = $"The Zomboid server is {(run ? "started" : "killed")}" });
}

static IResult Refused<T>(string why) where T : BaseResponse, new() => Results.BadRequest(new T { ErrorMessage = why });

// The entry point that the tests host.
public partial class Program;
