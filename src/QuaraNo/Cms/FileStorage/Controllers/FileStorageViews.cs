/*
 * Keeps the paths of the file storage Razor views as compile-time constants, so callers name a
 * view instead of repeating its path string.
 */
namespace QuaraNo.Cms.FileStorage.Controllers
{
    public class FileStorageViews
    {
        #region FileStorages
        public const string FileStorage = "~/FileStorage/Views/FileStorage/FileStorage.cshtml";
        /// <summary>
        /// Form views sit in the Forms subfolder, one level below the main FileStorage view.
        /// </summary>
        public const string FileStorageForm = "~/FileStorage/Views/FileStorage/Forms/FileStorage.cshtml";
        public const string FileStorageDetailsTabs = "~/FileStorage/Views/FileStorage/Forms/FileStorageDetailsTabs.cshtml";
        public const string FileStorageDetails = "~/FileStorage/Views/FileStorage/Forms/FileStorageDetails.cshtml";
        /// <summary>
        /// The constant names differ from the file names here, so when renaming a view, search by
        /// its path.
        /// </summary>
        public const string FileStoragePermissions = "~/FileStorage/Views/FileStorage/Forms/Permissions.cshtml";
        public const string FileStoragePermissionDetails = "~/FileStorage/Views/FileStorage/Forms/PermissionsDetails.cshtml";
        public const string FileStorageFilter = "~/FileStorage/Views/FileStorage/Forms/FileStorageFilter.cshtml";
        public const string FileStorageOwnershipRole = "~/FileStorage/Views/FileStorage/Forms/OwnershipRole.cshtml";
        #endregion
    }
}
