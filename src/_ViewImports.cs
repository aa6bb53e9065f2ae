global using QuaraNo.Cms.FileStorage.Api.Common;
global using static QuaraNo.Cms.FileStorage.Api.Common.RequestContextExtender;
global using QuaraNo.Cms;
global using QuaraNo.Cms.Html;
global using QuaraNo.Cms.Portal;
global using static QuaraNo.Cms.Portal.Common.TabExtenderExtensions;
