using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Extensions.RequestContext;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Service extension class
/// </summary>
public static class SimpleFileStoragePermissionViewModelExtensions
{
    /// <summary>
    /// Validate if the requester is validated for making changes to the permissions
    /// </summary>
    /// <param name="model"></param>
    /// <param name="request"></param>
    /// <exception cref="NotAuthorizedException"></exception>
    public static void ValidateAuthorized(this SimpleFileStoragePermissionsViewModel model, CmsRequestContext request)
    {
        // Are we ? Administrators may see a rule for any authorization, as they may save one.
        if (model.FkAuthentication != null && !request.IsAuthorized(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.FileStorageAdmin) && !request.IsAuthorized(model.FkAuthentication.Value))
            throw new NotAuthorizedException();
    }

    /// <summary>
    /// Fill the model with the available authorization roles
    /// </summary>
    /// <param name="model"></param>
    /// <param name="requestContext"></param>
    public static void SetAuthorizationRoles(this SimpleFileStoragePermissionsViewModel model, CmsRequestContext requestContext)
    {
        // Fetch availiable authorization roles/labels
        model.Roles = requestContext.AuthorizationContext().Authorizations().Select(auth => new SimplePermissionsAuthorizationRoleModel
        {
            Id = auth.Id,
            Label = auth.Label
        }).ToList();
    }
}
