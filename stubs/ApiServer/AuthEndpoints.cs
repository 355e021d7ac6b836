// The backend stand-in: sign-in (a plain stand-in: the configured email and password get a bearer
// token), users, tenants, roles, units, profile and notifications.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public static class AuthEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // Login: an unknown email, a wrong password or a tenant header naming another tenant is
            // refused the way ABP refuses it (500 with the error in the envelope).
            app.MapPost("/api/TokenAuth/Authenticate", async (HttpContext ctx) =>
            {
                var body = await Abp.BodyJson(ctx);
                var user = store.FindUser((string)Abp.Get(body, "userNameOrEmailAddress", "emailAddress", "email", "userName"));
                var tenant = ctx.Request.Headers["Abp.TenantId"].ToString();
                if (user == null || user.Password != (string)Abp.Get(body, "password")
                                 || (tenant.Length > 0 && tenant != user.TenantId.ToString()))
                {
                    return Abp.Error(500, "Login failed!", "Invalid user name or password");
                }

                // This stub always sends encryptedAccessToken as null and never asks for
                // two-factor verification or a password reset. The ABP templates' Authenticate
                // instead fills encryptedAccessToken with an encrypted copy of the access token.
                return Abp.Ok(new
                {
                    accessToken = store.IssueToken(user), encryptedAccessToken = (string)null, expireInSeconds = 86400,
                    shouldResetPassword = false, passwordResetCode = (string)null, userId = user.Id,
                    requiresTwoFactorVerification = false, returnUrl = (string)null
                });
            });

            // The providers given at the start; no provider's token can be checked here, so external
            // sign-in is always refused.
            app.MapGet("/api/TokenAuth/GetExternalAuthenticationProviders", () => Abp.Ok(store.AuthProviders.Select(p => p.Split(':', 3))
                .Select(p => new { name = p[0], clientId = p[1], additionalParams = new { Authority = p[2] } })));
            app.MapPost("/api/TokenAuth/ExternalAuthenticate", () => Abp.Error(500, "Login failed!", "Unknown external login provider"));

            // Asked before signing in, so it needs no token.
            app.MapGet(Abp.Prefix + "User/GetUserTenantId", (HttpContext ctx) =>
            {
                var user = store.FindUser(Abp.Query(ctx, "usernameOrEmailAddress"));
                return user == null
                    ? Abp.NotFound("No user with that email address.")
                    : Abp.Ok(new { tenantId = user.TenantId, tenancyName = user.TenantName });
            });

            // A user of the tenant who cannot sign in asks for a reset link; no mail is sent here,
            // the log says whom it would reach.
            app.MapPost(Abp.Prefix + "Account/SendPasswordResetCode", async (HttpContext ctx) =>
            {
                var user = store.FindUser((string)Abp.Get(await Abp.BodyJson(ctx), "emailAddress"));
                if (user == null || ctx.Request.Headers["Abp.TenantId"].ToString() != user.TenantId.ToString())
                {
                    return Abp.Error(500, "Invalid email address!");
                }

                Console.WriteLine($"Password reset link for {user.Email}");
                return Abp.Ok(null);
            });

            app.Api(store, "POST", Abp.Prefix + "User/GetUsers", async (ctx, me) =>
            {
                var body = await Abp.BodyJson(ctx);
                var max = (int?)Abp.Get(body, "maxResultCount") ?? 10;
                var skip = (int?)Abp.Get(body, "skipCount") ?? 0;
                var filter = (string)Abp.Get(body, "filter") ?? "";
                var users = store.Users.Where(u => u.TenantId == me.TenantId && u.Email.Contains(filter, StringComparison.OrdinalIgnoreCase)).ToList();
                return Abp.Ok(new { totalCount = users.Count, items = users.Skip(skip).Take(max).Select(UserDto) });
            });

            app.Api(store, "GET", Abp.Prefix + "User/GetUserInfo", (ctx, me) =>
            {
                var user = store.Users.FirstOrDefault(u => u.Id.ToString() == Abp.Query(ctx, "userid") && u.TenantId.ToString() == Abp.Query(ctx, "tenantid"));
                return Task.FromResult(user == null
                    ? Abp.NotFound("No such user.")
                    : Abp.Ok(new { userName = user.Email, emailAddress = user.Email, tenancyName = user.TenantName }));
            });

            app.Api(store, "GET", Abp.Prefix + "User/GetTenantInfo", (ctx, me) =>
            {
                var user = store.Users.FirstOrDefault(u => u.TenantId.ToString() == Abp.Query(ctx, "tenantid"));
                // "teanacyCodeName" is the name the client reads.
                return Task.FromResult(user == null
                    ? Abp.NotFound("No such tenant.")
                    : Abp.Ok(new { tenancyName = user.TenantName, teanacyCodeName = user.TenantName, id = user.TenantId }));
            });

            app.Api(store, "GET", Abp.Prefix + "Tenant/GetRoleInfo", (ctx, me) =>
                Task.FromResult(Abp.Query(ctx, "roleId") == "1" ? Abp.Ok("Admin") : Abp.NotFound("No such role.")));

            app.Api(store, "GET", Abp.Prefix + "Tenant/GetOrganizationalUnitInfo", (ctx, me) =>
                Task.FromResult(Abp.Query(ctx, "orgUnitId") == "1" ? Abp.Ok(me.TenantName) : Abp.NotFound("No such organizational unit.")));

            app.Api(store, "GET", Abp.Prefix + "Profile/GetCurrentUserProfileForEdit", (ctx, me) =>
                Task.FromResult(Abp.Ok(new
                {
                    name = me.Name, surname = me.Surname, userName = me.Email, emailAddress = me.Email, phoneNumber = "",
                    isPhoneNumberConfirmed = false, timezone = "UTC", qrCodeSetupImageUrl = (string)null, isGoogleAuthenticatorEnabled = false
                })));

            // Nobody has uploaded a picture here: an empty string is the client's "no picture".
            foreach (var path in new[] { "GetProfilePicture", "GetProfilePictureById", "GetProfilePictureByUser" })
            {
                app.Api(store, "GET", Abp.Prefix + "Profile/" + path, (ctx, me) => Task.FromResult(Abp.Ok(new { profilePicture = "" })));
            }

            // No tenant has a logo uploaded.
            app.MapGet("/TenantCustomization/GetTenantLogo/{theme}/{tenantId}", () => Results.NotFound());

            app.Api(store, "GET", Abp.Prefix + "Notification/GetUserNotifications", (ctx, me) =>
            {
                var all = store.Notifications(me);
                var max = int.TryParse(Abp.Query(ctx, "MaxResultCount"), out var m) ? m : 10;
                return Task.FromResult(Abp.Ok(new
                {
                    totalCount = all.Count, unreadCount = all.Count(n => (int)n["state"] == 0),
                    items = all.OrderByDescending(n => (string)n["notification"]["creationTime"]).Take(max)
                }));
            });

            app.Api(store, "POST", Abp.Prefix + "Notification/SetAllNotificationsAsRead", (ctx, me) =>
            {
                store.MarkRead(me, null);
                return Task.FromResult(Abp.Ok(null));
            });

            app.Api(store, "POST", Abp.Prefix + "Notification/SetNotificationAsRead", async (ctx, me) =>
            {
                var id = (string)Abp.Get(await Abp.BodyJson(ctx), "id");
                return store.MarkRead(me, id ?? "") > 0 ? Abp.Ok(null) : Abp.NotFound("No such notification.");
            });
        }

        private static object UserDto(User u) => new
        {
            id = u.Id, name = u.Name, surname = u.Surname, userName = u.Email, emailAddress = u.Email, isActive = true,
            profilePictureId = (string)null, roles = new[] { new { roleId = 1, roleName = "Admin" } }
        };
    }
}
