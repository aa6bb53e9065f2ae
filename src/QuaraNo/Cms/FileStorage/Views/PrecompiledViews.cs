using Microsoft.AspNetCore.Razor.Hosting;

// The views compiled ahead of time, registered under the identifiers their metadata names.
[assembly: RazorCompiledItem(typeof(QuaraNo.Cms.FileStorage.Views.ViewStart), "mvc.1.0.view", "/FileStorage/Views/_ViewStart.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.FileStorage_Views__ViewImports), "mvc.1.0.view", "/FileStorage/Views/_ViewImports.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.FileStorage_Views_FileStorage_FileStorage), "mvc.1.0.view", "/FileStorage/Views/FileStorage/FileStorage.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.FileStorage_Views_FileStorage_Forms_FileStorage), "mvc.1.0.view", "/FileStorage/Views/FileStorage/Forms/FileStorage.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.FileStorage_Views_FileStorage_Forms_FileStorageDetails), "mvc.1.0.view", "/FileStorage/Views/FileStorage/Forms/FileStorageDetails.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.FileStorage_Views_FileStorage_Forms_PermissionsDetails), "mvc.1.0.view", "/FileStorage/Views/FileStorage/Forms/PermissionsDetails.cshtml")]
