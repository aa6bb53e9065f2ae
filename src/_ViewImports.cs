global using QuaraNo.Cms.FileStorage.Common;
global using static QuaraNo.Cms.FileStorage.Common.RequestContextExtender;
global using QuaraNo.Cms;
global using QuaraNo.Cms.Html;
global using QuaraNo.Cms.Portal;
global using static QuaraNo.Cms.Portal.Common.TabExtenderExtensions;
