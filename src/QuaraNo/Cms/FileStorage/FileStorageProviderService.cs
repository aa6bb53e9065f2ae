/*
 * Manages a tree of file-storage nodes (directories and files) kept as database rows, with each
 * file's content stored on disk under a folder named after its id, and one file per revision.
 * Every public operation first checks the caller's rights through ValidateAccess or
 * ValidateWriteAccess, which go through a cached directory tree. Changes to the tree or to
 * permission rules reset that cache, usually after a successful commit. Uploads go through
 * AddFile, which takes a per-node lock and then picks OverwriteFile or StoreNewFile. Deleting sets
 * a Deleted flag, and Purge then removes flagged rows and their folders. Work that needs a
 * transaction either opens its own, when the caller has none, or requires one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Session;
using QuaraNo.Common.Caching;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.Extensions.RequestContext;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Activities;
using QuaraNo.Common.IO;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Mimetype;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Cms.FileStorage.Common;
using QuaraNo.Cms.FileStorage.Common.Nodes;
using QuaraNo.Common.MessageBroker;
using QuaraNo.Common.Threading;
using System.Text.RegularExpressions;
using QuaraNo.Common.Extensions;

namespace QuaraNo.Cms.FileStorage
{
  /// <summary>
  /// The generic model T is the row type that GetDirectoryContent returns, and it also sets the
  /// projection used by the revision and detail queries.
  /// </summary>
  public class FileStorageProviderService<T> : FileStorageService, ICacheControl where T : SimpleFileStorageNodeModel, new()
  {

    /// <summary>
    /// Guards a recursive walk against revisiting a node id. A fresh instance is made for each
    /// walk, so ids are never shared between separate calls.
    /// </summary>
    public class LoopDetection
    {
      HashSet<uint> storage
      {
        get;
        set;
      }
      /// <summary>
      /// Returns true the first time an id is seen and false on a repeat. The set is created lazily
      /// on the first call, so an unused instance holds no set.
      /// </summary>
      public bool Add(uint id)
      {
        if (storage == null)
        {
          storage = new HashSet<uint>() { id };
        }
        else
        {
          if (storage.Contains(id))
          {
            return false;
          }
          storage.Add(id);
        }
        return true;
      }
    }
    #region  FIELDS

    /// <summary>
    /// Built once per service instance from T. GetDirectoryContent, GetFileRevisions and
    /// GetFileDetailModel merge their query rows through it.
    /// </summary>
    protected virtual EntityProjector<T> entityInfoModelProjector { get; } = EntityProjector<T>.CreateFromModel();
    #endregion

    #region MEMBERS
    public readonly FileStorageDirectoryNodeCache DirectoryNodeCache;
    public readonly ISessionHelper SessionHelper;
    public readonly ILogger Logger;
    public readonly CmsApplicationInfo CmsApplicationInfo;
    public readonly IOHelper IOHelper;
    public readonly MutationLoggerHelper MutationLogger;
    public readonly MimetypeHelper MimetypeHelper;
    public readonly FileStorageSettings Settings;

    /// <summary>
    /// Keyed by a node id. AddFile locks on the existing file's id, the directory's id, or 0 for
    /// the root.
    /// </summary>
    public readonly ILock<FileStorageEntity, uint> FileStorageEntityLock;

    /// <summary>
    /// May be null. In that case AddFile registers no node-update message.
    /// </summary>
    public readonly IMessageBroker? MessageBroker;
    #endregion

    /// <summary>
    /// Source name passed to every mutation log entry written by StoreNewFile and OverwriteFile.
    /// </summary>
    public const string MutationLoggingFileSource = "FileStorage";
    public FileStorageProviderService(FileStorageDirectoryNodeCache directoryNodeCache, ISessionHelper sessionHelper, ILogger<FileStorageProviderService<T>> logger, CmsApplicationInfo cmsApplicationInfo, MimetypeHelper mimetypeHelper, IOHelper ioHelper, FileStorageSettings fileStorageSettings, MutationLoggerHelper mutationLogger, IMessageBroker? messageBroker,ILock<FileStorageEntity, uint> fileStorageEntityLock)
    {
      DirectoryNodeCache = directoryNodeCache;
      CmsApplicationInfo = cmsApplicationInfo;
      MimetypeHelper = mimetypeHelper;
      IOHelper = ioHelper;
      Settings = fileStorageSettings;
      SessionHelper = sessionHelper;
      MutationLogger = mutationLogger;
      Logger = logger;
      MessageBroker = messageBroker;
      FileStorageEntityLock = fileStorageEntityLock;
    }


    #region IFileStorageHelper

    #region PROPERTIES

    /// <summary>
    /// First segment of every on-disk path built by GetProposedFileInfo and
    /// GetProposedDirectoryInfo. StoragePath follows it.
    /// </summary>
    public virtual string StorageRoot
    {
      get
      {
        return CmsApplicationInfo.PrivateStoragePath;
      }
    }

    public virtual string StoragePath
    {
      get
      {
        return Settings.StoragePath;
      }
    }

    #endregion

    #region FUNCTIONS

    #region ICacheControl

    public virtual void ResetCache()
    {
      DirectoryNodeCache.ResetCache();
    }

    /// <summary>
    /// Read straight from the directory node cache, so it moves with that cache's own resets.
    /// </summary>
    public virtual int CacheCounter
    {
      get
      {
        return DirectoryNodeCache.CacheCounter;
      }
    }

    #endregion

    #region Cache

    /// <summary>
    /// Throws instead of returning null, so callers can chain Access without a null check.
    /// </summary>
    public virtual FileStorageNodeContainer DirectoryNodes
    {
      get
      {
        return DirectoryNodeCache.DirectoryNodes ?? throw new NullReferenceException("DirectoryNodeCache returns null");
      }
    }

    #endregion

    #endregion


    #region  FILESTORAGE NODES

    #region Securities

    /// <summary>
    /// The system account and the Administrator or FileStorageAdmin roles get Write at once,
    /// without walking the tree. A null fkNode addresses the root level, matching how List treats
    /// PkId null.
    /// </summary>
    public virtual FileStorageAccess ValidateAccess(CmsRequestContext requestContext, uint? fkNode)
    {
      // A null requestContext skips this shortcut and leaves the decision to the node container.
      if (requestContext != null && (requestContext.Account == SessionHelper.SessionProvider.SystemAccount || requestContext.IsAuthorized(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.FileStorageAdmin)))
      {
        return FileStorageAccess.Write;
      }
      return DirectoryNodes.Access(requestContext, fkNode);
    }

    /// <summary>
    /// Same shortcut as the overload above. It differs only when entityHelper has an open
    /// transaction, because then the container is built through that helper.
    /// </summary>
    public virtual FileStorageAccess ValidateAccess(EntityHelper entityHelper, CmsRequestContext requestContext, uint? fkNode)
    {
      if (requestContext != null && (requestContext.Account == SessionHelper.SessionProvider.SystemAccount || requestContext.IsAuthorized(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.FileStorageAdmin)))
      {
        return FileStorageAccess.Write;
      }
      if (entityHelper.InTransaction)
      {
        //Every directory we loop through must be tagge in cache
        //Not all filestorage nodes (some might have been added in the transaction)
        return DirectoryNodeCache.GetDirectoryNodeContainer(entityHelper).Access(requestContext, fkNode);
      }
      return DirectoryNodes.Access(requestContext, fkNode);
    }

    /// <summary>
    /// A null entity is checked as the root, since entity?.Id passes null. A directory is checked
    /// on its own id, which is the check needed before creating something inside it.
    /// </summary>
    public virtual bool ValidateWriteAccess(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity? entity)
    {
      //Checking access rights on a new file. If directory are readonly, we can't add new files, which is correct
      // But we might want to override some permissions
      // So we will validate on the PK. The actual file wouldn't have access rights defined, but the 
      // directory would
      if (entity != null && entity.NodeType == eFileStorageNodeType.File)
      {
        return ValidateAccess(entityHelper, requestContext, entity?.PkId) == FileStorageAccess.Write;
      }

      return ValidateAccess(entityHelper, requestContext, entity?.Id) == FileStorageAccess.Write;
    }
    #endregion


    public virtual IFileStorageDirectoryInfoModel GetDirectoryContent(CmsRequestContext requestContext, uint? fkNode)
    {
      using (EntityHelper entityHelper = EntityHelper.Create())
      {
        return GetDirectoryContent(requestContext, entityHelper, fkNode);
      }
    }

    #region Fetch a single node, and resutls

    /// <summary>
    /// Returns the live file row together with its history rows, newest revision first. It returns
    /// null, not an empty list, when nothing matches. History rows match through PkHistory ==
    /// FkNode because OverwriteFile points each copy at the live file's id.
    /// </summary>
    public virtual List<SimpleFileStorageNodeModel> GetFileRevisions(EntityHelper entityHelper, CmsRequestContext context, uint FkNode)
    {
      if (!Settings.AllowCreateRevisions)
      {
        throw new Exception("Revisions are not enabled");
      }

      var fields = entityInfoModelProjector;
      var query = new Query()
      .SetTable(FileStorageFields.Table)
        .AddJoin(FileStorageFields.Relations.Mimetype, JoinType.Left)
      .AddCondition(FileStorageFields.NodeType == eFileStorageNodeType.File & (FileStorageFields.Id == FkNode | FileStorageFields.PkHistory == FkNode) & (FileStorageFields.Deleted == 0 | FileStorageFields.Deleted == null))
      .AddOrder(FileStorageFields.Revision, OrderByDirection.Desc)
      .AddGroupingAndFields(fields);

      List<SimpleFileStorageNodeModel> nodes = fields.Merge(entityHelper, query).Cast<SimpleFileStorageNodeModel>().ToList();

      // An empty result ends here, before any access check is made.
      if (nodes.IsEmpty())
      {
        return null;
      }

      // Only the first row, which has the highest revision, is checked and gets Access set. The
      // history copies carry the same PkId because OverwriteFile copies every non-key column.
      var node = nodes?.FirstOrDefault();
      if (node != null)
      {
        node.Access = ValidateAccess(context, node.PkId);
        if (node.Access == FileStorageAccess.Denied)
        {
          throw new Exception("Access denied");
        }
      }

      return nodes;
    }
    /// <summary>
    /// Matches only the live revision (PkHistory null) of a non-deleted file. It returns null when
    /// there is none. Access is checked on the file's parent directory.
    /// </summary>
    public virtual SimpleFileStorageNodeModel GetFileDetailModel(EntityHelper entityHelper, CmsRequestContext context, uint FkNode)
    {
      var fields = entityInfoModelProjector;
      var query = new Query()
      .SetTable(FileStorageFields.Table)
      .AddJoin(FileStorageFields.Relations.Mimetype, JoinType.Left)
      .AddCondition(FileStorageFields.Id == FkNode & FileStorageFields.NodeType == eFileStorageNodeType.File & FileStorageFields.PkHistory == null & (FileStorageFields.Deleted == 0 | FileStorageFields.Deleted == null))
      .AddGroupingAndFields(fields);

      var node = fields.Merge(entityHelper, query).FirstOrDefault();
      if (node == null)
      {
        return null;
      }

      // The computed access is stored on the model, so callers can read the caller's rights from
      // it.
      node.Access = ValidateAccess(context, node.PkId);
      if (node.Access == FileStorageAccess.Denied)
      {
        throw new Exception("Access denied");
      }

      return node;
    }
    #endregion

    /// <summary>
    /// The requested directory must not be Denied. After that, subdirectories are filtered one by
    /// one, and files are included because the directory itself passed the check.
    /// </summary>
    public virtual IFileStorageDirectoryInfoModel GetDirectoryContent(CmsRequestContext requestContext, EntityHelper entityHelper, uint? fkNode)
    {

      // Kept separately from ValidateAccess's own shortcut so that each subdirectory can skip its
      // per-node check. The system account is not counted here.
      bool isAdmin = requestContext.IsAuthorized(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.FileStorageAdmin);
      var info = new FileStorageDirectoryInfoModel<T>()
      {
        Content = new List<T>(),
        Admin = isAdmin
      };
      info.Access = ValidateAccess(requestContext, fkNode);
      if (info.Access == FileStorageAccess.Denied)
      {
        throw new AccessDeniedException();
      }

      // Rows arrive ordered by NodeType and then Name, from GetDirectoryContentQuery. Node types
      // other than Dir and File are dropped by the switch.
      var nodes = entityInfoModelProjector.Merge(entityHelper, GetDirectoryContentQuery(fkNode));
      foreach (T node in nodes)
      {
        switch (node.NodeType)
        {
          case eFileStorageNodeType.Dir:
            {
              // FkNode is the model's own node id, the field GetProposedFileInfo uses the way an
              // entity uses Id. So this check is on the subdirectory itself, not its parent.
              if (isAdmin || ValidateAccess(requestContext, node.FkNode) != FileStorageAccess.Denied)
              {
                info.Content.Add(node);
              }
              break;
            }
          case eFileStorageNodeType.File:
            info.Content.Add(node);
            break;
        }
      }

      return info;
    }


    #region List

    /// <summary>
    /// Lists the root level, passing null as the parent.
    /// </summary>
    public virtual List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext)
    {
      return List(entityHelper, requestContext, (uint?)null);
    }
    /// <summary>
    /// Returns the live, non-deleted children of fkNode, with null meaning the root. Access is
    /// checked on the listed directory, not on each child.
    /// </summary>
    public virtual List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext, uint? fkNode)
    {
      if (ValidateAccess(requestContext, fkNode) == FileStorageAccess.Denied)
      {
        throw new AccessDeniedException(fkNode);
      }
      return entityHelper.FetchCollection<FileStorageEntity>(GetListQuery(fkNode));
    }

    /// <summary>
    /// Resolves the path with FindDirectoryEntity first. A path that doesn't resolve throws, while
    /// the access check uses the resolved directory's id.
    /// </summary>
    public virtual List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path)
    {
      FileStorageEntity directory = FindDirectoryEntity(entityHelper, path);
      if (directory == null)
      {
        throw new Exception("Directory not found");
      }
      if (ValidateAccess(requestContext, directory.Id) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }
      return entityHelper.FetchCollection<FileStorageEntity>(GetListQuery(directory.Id));
    }

    /// <summary>
    /// Same filter as the other List overloads, but projected through the caller's mapping into N
    /// instead of full entities.
    /// </summary>
    public virtual List<N> List<N>(EntityHelper entityHelper, CmsRequestContext requestContext, EntityProjectorMapping<N> mapping, uint? fkNode) where N : new()
    {
      if (ValidateAccess(requestContext, fkNode) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }
      return entityHelper.FetchProjection<N>(mapping, GetListQuery(fkNode));
    }

    #endregion

    #region GetFile
    /// <summary>
    /// A null directory checks and searches the root level. The match is by exact name among live,
    /// non-deleted children.
    /// </summary>
    public virtual FileStorageEntity GetFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, string filename)
    {
      if (ValidateAccess(requestContext, directory?.Id) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }

      var query = new Query()
          .SetTable(FileStorageFields.Table)
          .AddJoin(FileStorageFields.Relations.Mimetype)      //Include mimetype selection to preload the entity
          .AddCondition(FileStorageFields.PkId == directory?.Id)
          .AddCondition(FileStorageFields.PkHistory == null)
          .AddCondition(FileStorageFields.Deleted == null | FileStorageFields.Deleted == 0)
          .AddCondition(FileStorageFields.Name == filename)
          .AddGroup(FileStorageFields.Table)
          .AddField(FileStorageFields.Table);

      return entityHelper.FetchEntity<FileStorageEntity>(query);
    }

    /// <summary>
    /// Holds the shared child filter: current revisions only, not deleted, directories and files
    /// ordered by NodeType and then Name.
    /// </summary>
    protected virtual Query GetListQuery(uint? Id)
    {
      var query = new Query()
          .SetTable(FileStorageFields.Table)
        .AddJoin(FileStorageFields.Relations.Mimetype, JoinType.Left)      //Include mimetype selection to preload the entity
        .AddCondition(FileStorageFields.PkHistory == null)
        .AddCondition(FileStorageFields.PkId == Id)
        .AddCondition(FileStorageFields.Deleted == null | FileStorageFields.Deleted == false)
        .AddOrder(FileStorageFields.NodeType)
        .AddOrder(FileStorageFields.Name);

      return query;
    }
    /// <summary>
    /// Uses the same filter as GetListQuery, but as its own virtual, so GetDirectoryContent's query
    /// can be overridden without changing List.
    /// </summary>
    protected virtual Query GetDirectoryContentQuery(uint? Id)
    {
      var query = new Query()
          .SetTable(FileStorageFields.Table)
        .AddJoin(FileStorageFields.Relations.Mimetype, JoinType.Left)      //Include mimetype selection to preload the entity
        .AddCondition(FileStorageFields.PkHistory == null)
        .AddCondition(FileStorageFields.PkId == Id)
        .AddCondition(FileStorageFields.Deleted == null | FileStorageFields.Deleted == false)
        .AddOrder(FileStorageFields.NodeType)
        .AddOrder(FileStorageFields.Name);

      return query;
    }
    #endregion


    #region Directory

    /// <summary>
    /// Matches by id and directory type only, so a directory flagged Deleted is still returned. A
    /// missing directory throws, while the path overload returns null.
    /// </summary>
    public virtual FileStorageEntity GetDirectoryEntity(EntityHelper entityHelper, CmsRequestContext requestContext, uint? Id)
    {
      var entity = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == Id & FileStorageFields.NodeType == eFileStorageNodeType.Dir);
      if (entity == null)
      {
        throw new Exception("Directory not found");
      }
      // The entityHelper overload is used so that, inside a transaction, the check uses the
      // container built through that helper.
      if (ValidateAccess(entityHelper, requestContext, entity.Id) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }
      return entity;
    }

    /// <summary>
    /// Returns null for a path that doesn't resolve, but throws when the resolved directory is
    /// Denied.
    /// </summary>
    public virtual FileStorageEntity GetDirectoryEntity(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path)
    {
      FileStorageEntity node = FindDirectoryEntity(entityHelper, path);
      if (node == null)
      {
        return null;
      }
      if (ValidateAccess(entityHelper, requestContext, node.Id) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }
      return node;
    }

    /// <summary>
    /// Walks the path from the root one segment at a time. Each name is looked up among non-deleted
    /// directories under the previous segment's id. For example, ["a","b"] finds "a" with PkId
    /// null, then "b" with PkId set to a's Id. An empty path returns null.
    /// </summary>
    protected virtual FileStorageEntity FindDirectoryEntity(EntityHelper helper, List<string> path)
    {
      FileStorageEntity node = null;
      uint? Id = null;
      foreach (string fld in path)
      {
        node = helper.FetchEntity<FileStorageEntity>(FileStorageFields.Name == fld & FileStorageFields.PkId == Id & (FileStorageFields.Deleted == 0 | FileStorageFields.Deleted == null) & FileStorageFields.NodeType == eFileStorageNodeType.Dir);
        if (node == null)
        {
          return null;
        }
        Id = node.Id;
      }

      return node;
    }

    /// <summary>
    /// A null FkNode creates the directory at the root. Otherwise the parent must be an existing,
    /// non-deleted directory.
    /// </summary>
    public virtual FileStorageEntity CreateDirectory(EntityHelper entityHelper, CmsRequestContext context, uint? FkNode, string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new Exception("Missing name");
      }

      FileStorageEntity parent = null;
      if (FkNode.HasValue)
      {
        parent = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == FkNode & FileStorageFields.NodeType == eFileStorageNodeType.Dir & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == false));
        if (!parent.Exists())
        {
          throw new Exception("Invalid parent directory");
        }
      }
      // The write check is on the parent, or on the root when parent is null, because
      // ValidateWriteAccess checks a directory on its own id.
      if (!ValidateWriteAccess(entityHelper, context, parent))
      {
        throw new AccessDeniedException(parent);
      }

      FileStorageEntity newNode = new FileStorageEntity()
      {
        Name = name,
        PkId = parent?.Id,
        NodeType = eFileStorageNodeType.Dir,
        DateCreated = DateTime.Now,
        DateModified = DateTime.Now,
        FkAccount = context?.Account?.Id
      };
      newNode.Save(entityHelper);

      // Inside a transaction, the cache is reset only once the commit succeeds, so the cached tree
      // never shows a directory that might be rolled back.
      if (entityHelper.InTransaction)
      {
        entityHelper.OnCommitSuccesfull += ResetCache;
      }
      else
      {
        ResetCache();
      }

      return newNode;
    }

    /// <summary>
    /// Creates any missing directories along the path and returns the last one, reusing segments
    /// that already exist. For example, with "a" present, ["a","b"] reuses "a" and creates "b"
    /// under it. Write access is checked only on the parent of a segment that has to be created.
    /// </summary>
    public virtual FileStorageEntity CreateDirectory(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path)
    {
      if (path.IsEmpty())
      {
        throw new Exception("No path provided");
      }
      FileStorageEntity parentNode = null;
      FileStorageEntity newNode = null;
      // Opens a transaction only when the caller has none. Commit below runs only for that case,
      // and an outer transaction stays with the caller.
      EntityHelper.EntityHelperTransAction commitTrans = entityHelper.InTransaction ? null : entityHelper.Transaction();

      foreach (string fld in path)
      {
        if (string.IsNullOrEmpty(fld))
        {
          throw new ArgumentNullException();
        }

        // Only live, non-deleted directories count as existing, so a deleted directory of the same
        // name gets a new sibling row.
        newNode = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Name == fld & FileStorageFields.PkId == parentNode?.Id & FileStorageFields.NodeType == eFileStorageNodeType.Dir & FileStorageFields.PkHistory == null & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == 0));
        if (!newNode.Exists())
        {
          if (!ValidateWriteAccess(entityHelper, requestContext, parentNode))
          {
            throw new Exception("Access denied");
          }
          newNode = new FileStorageEntity()
          {
            Name = fld,
            PkId = parentNode?.Id,
            NodeType = eFileStorageNodeType.Dir,
            DateCreated = DateTime.Now,
            DateModified = DateTime.Now,
            FkAccount = requestContext.Account.Id,
          };
          newNode.Save(entityHelper);
        }
        parentNode = newNode;
      }

      // Registered on every call, because the method always runs inside a transaction, its own or
      // the caller's.
      entityHelper.OnCommitSuccesfull += ResetCache;

      if (commitTrans != null)
      {
        entityHelper.Commit();
      }
      return newNode;
    }
    #endregion

    #region File

    /// <summary>
    /// Returns null for a missing, deleted or history row. Access is checked on the parent
    /// directory, since files carry no rules of their own.
    /// </summary>
    public virtual FileStorageEntity GetFileEntity(EntityHelper entityHelper, CmsRequestContext requestContext, uint? Id)
    {
      var entity = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == Id & FileStorageFields.NodeType == eFileStorageNodeType.File & FileStorageFields.PkHistory == DBNull.Value & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == false));
      if (entity == null)
      {
        return null;
      }
      if (ValidateAccess(requestContext, entity.PkId) == FileStorageAccess.Denied)
      {
        throw new Exception("Not authorized");
      }
      return entity;
    }


    /// <summary>
    /// Deletes or mark for purge an entity.
    /// If deleted, and revisions are enabled, all entities are marked deleted.
    /// If deleted, and revisions are disabled, all entities are automatically purge
    /// If not deleted, only the entity is marked as deleted but still being keep for revision purpose
    /// </summary>
    /// <param name="entityHelper"></param>
    /// <param name="fkNode"></param>
    /// <param name="requestContext"></param>
    /// <returns></returns>
    public virtual bool DeleteEntity(EntityHelper entityHelper, uint fkNode, CmsRequestContext requestContext)
    {
      // Fetched by id alone, so a node of any type or deletion state reaches the checks. An
      // already-deleted node throws in DeleteEntityRecursive.
      var entity = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == fkNode);
      if (entity == null)
      {
        throw new Exception("Node not found");
      }
      if (ValidateWriteAccess(entityHelper, requestContext, entity) == false)
      {
        throw new Exception("Not authorized");
      }

      // This transaction also meets Purge's requirement for an open transaction further down.
      EntityHelper.EntityHelperTransAction commitTrans = entityHelper.InTransaction ? null : entityHelper.Transaction();

      // Only a directory delete registers a cache reset here. Purge below registers its own reset
      // as well.
      if (entity.NodeType == eFileStorageNodeType.Dir)
      {
        entityHelper.OnCommitSuccesfull += ResetCache;
      }

      bool removed = DeleteEntityRecursive(entityHelper, entity, requestContext, new LoopDetection());

      // With revisions disabled, flagged rows are purged in the same transaction. The node was
      // just flagged, so PurgeEntitiesRecursive removes it and its history rows.
      if (removed & !Settings.AllowCreateRevisions)
      {
        Purge(entityHelper, requestContext, fkNode);
      }

      if (commitTrans != null)
      {
        entityHelper.Commit();
      }
      return removed;
    }

    /// <summary>
    /// Rules are tried in order: the system account; a role other than Restricted; the owning
    /// account; membership of the owner group. Any match allows the action, otherwise it is
    /// refused. requestContext and its Account must not be null.
    /// </summary>
    protected bool AllowedByOwnershipRole(CmsRequestContext requestContext, FileStorageEntity entity)
    {
      if (requestContext.Account == SessionHelper.SessionProvider.SystemAccount)
      {
        return true;
      }
      else if (entity.OwnershipRole != FileStorageNodeOwnershipRole.Restricted)
      {
        return true;
      }
      else if (entity.FkAccount == requestContext.Account.Id)
      {
        return true;
      }
      else if (entity.FkOwnerGroup != null && requestContext.IsAuthorized(entity.FkOwnerGroup.Value))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Sets the Deleted flag on a directory and on its live child files, or on a single file, after
    /// ownership and write checks on each. It returns true if at least one save succeeded.
    /// </summary>
    protected virtual bool DeleteEntityRecursive(EntityHelper entityHelper, FileStorageEntity entity, CmsRequestContext requestContext, LoopDetection loop)
    {
      if (!entity.Exists())
      {
        throw new Exception("Missing filestorage entity");
      }
      // Ownership rules apply to directories and files, and so does the write access, which
      // ValidateWriteAccess checks on a file's parent directory.
      if (entity.NodeType == eFileStorageNodeType.Dir || entity.NodeType == eFileStorageNodeType.File)
      {
        if (AllowedByOwnershipRole(requestContext, entity) == false)
        {
          throw new AccessDeniedException(entity);
        }
        else if (ValidateWriteAccess(entityHelper, requestContext, entity) == false)
        {
          throw new AccessDeniedException(entity);
        }
      }

      // An already-flagged node throws, so deleting the same node twice fails on the second call.
      if (entity.Deleted == true)
      {
        throw new Exception("File doesn't exist");
      }

      bool deleted = false;
      // The id is recorded before any child is visited. A child row pointing back at an ancestor
      // then throws instead of recursing forever.
      if (!loop.Add(entity.Id))
      {
        throw new Exception("Circular reference found");
      }

      switch (entity.NodeType)
      {
        // The directory is flagged before its children. A failed save still lets the loop run, and
        // deleted can still become true through a child.
        case eFileStorageNodeType.Dir:
          entity.Deleted = true;
          entity.DateModified = DateTime.Now;
          if (entityHelper.Save(entity).OK)
          {
            deleted = true;
          }

          // Only direct child files are flagged here. Subdirectories keep their flag and are
          // handled later by PurgeEntitiesRecursive. A child that fails its ownership or write
          // check throws, so DeleteEntity never reaches its Commit.
          foreach (var childFile in
            entityHelper.FetchCollection<FileStorageEntity>
              (FileStorageFields.PkId == entity.Id
              & FileStorageFields.NodeType == eFileStorageNodeType.File
              & FileStorageFields.PkHistory == null
              & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == false)
              ))
          {
            if (DeleteEntityRecursive(entityHelper, childFile, requestContext, loop))
            {
              deleted = true;
            }
          }
          break;

        // A failed save returns false without throwing.
        case eFileStorageNodeType.File:
          {
            entity.Deleted = true;
            entity.DateModified = DateTime.Now;
            if (!entityHelper.Save(entity).OK)
            {
              break;
            }
            deleted = true;
            break;
          }
      }
      return deleted;
    }

    /// <summary>
    /// Creates a new file entity and stores it on disk based on the provided path
    /// 
    /// Can also be used as an update function
    /// </summary>
    /// <param name="entityHelper"></param>
    /// <param name="tempFile"></param>
    /// <returns></returns>
    public virtual FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, TempFileInfoActivity tempFile)
    {
      // Stores the temporary file at the root level, passing null as the directory.
      return AddFile(entityHelper, requestContext, null, tempFile);
    }

    /// <summary>
    /// The id must point to an existing directory row. Its Deleted flag is not checked here.
    /// </summary>
    public virtual FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, TempFileInfoActivity tempFile, uint FkDirectoryNode)
    {
      var directory = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == FkDirectoryNode);
      if (!directory.Exists() || directory.NodeType != eFileStorageNodeType.Dir)
      {
        throw new Exception("Missing or invalid directory");
      }
      return AddFile(entityHelper, requestContext, directory, tempFile);
    }

    public virtual FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, TempFileInfoActivity tempFile)
    {
      return AddFile(entityHelper, requestContext, directory, tempFile.TemporaryFile, tempFile.Filename);
    }
    /// <summary>
    /// Adds the file as a new node, or as a new revision when a live, non-deleted file of the same
    /// name is already in that directory. filename defaults to the file's own name.
    /// </summary>
    public virtual FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity? directory, FileInfo file, string? filename = null)
    {
      if (filename == null)
      {
        filename = file.Name;
      }

      if (filename.FilenameInvalidCharacters())
      {
        throw new Exception("Filename contains illegal characters. File won't be added");
      }

      // Names longer than 255 characters are rejected before any database work.
      if (filename.Length > 255)
      {
        throw new Exception("Filename is too long to store");
      }

      if (directory != null)
      {
        if (directory.NodeType != eFileStorageNodeType.Dir)
        {
          throw new Exception("Not a directory");
        }
      }


      // The name is looked up in the target directory only; without a directory that is the root.
      Query query = new Query().SetTable(FileStorageFields.Table).AddCondition(FileStorageFields.PkHistory == null & FileStorageFields.Name == filename & FileStorageFields.NodeType == eFileStorageNodeType.File & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == 0));
      query.AddCondition(FileStorageFields.PkId == directory?.Id);
      // This first lookup only picks the lock key. The decision between overwrite and new file is
      // made by the repeated lookup inside the lock.
      var fileEntity = entityHelper.FetchEntity<FileStorageEntity>(query);

      FileStorageEntity? resultEntity = null;
      // The lock key is the existing file's id, otherwise the target directory's id, and 0 for the
      // root. Uploads to the same file or directory are therefore serialized, and the name is looked
      // up again under the lock, which keeps two new files with the same name from being created.
      uint fkNode = fileEntity.Exists() ? fileEntity.Id : directory.Exists() ? directory.Id : 0;
      FileStorageEntityLock.DefaultWaitForLock(fkNode,(cancellation)=>
      {
        fileEntity = entityHelper.FetchEntity<FileStorageEntity>(query);
        if (fileEntity.Exists())
        {
          resultEntity = OverwriteFile(entityHelper, requestContext, fileEntity, file);
        }
        else
        {
          resultEntity = StoreNewFile(entityHelper, requestContext, directory, file, filename);
        }
      });
      // resultEntity stays null if the locked callback produced nothing, and then no update is
      // pushed.
      if (resultEntity != null)
      {
        fkNode = resultEntity.Id;
        if (MessageBroker != null)
        {
          // The message is published only after a successful commit, so listeners never see a node
          // that was rolled back. fkNode now holds the stored node's id.
          entityHelper.OnCommitSuccesfull += () =>
          {
            PushNodeUpdate(fkNode);
          };
        }
      }

      return resultEntity;
    }

    /// <summary>
    /// Publishes the node id alone, with no other data in the message.
    /// </summary>
    protected virtual void PushNodeUpdate(uint fkNode)
    {
      MessageBroker?.Publish(new NodeUpdateMessage() { FkNode = fkNode });
    }

    /// <summary>
    /// Stores a new file in the file storage
    /// If allowed to wrte in the destination directory it will be written
    /// 
    /// If AddFile is in a transaction, the file will first be moved to disk by the commit handler
    /// </summary>
    /// <param name="entityHelper"></param>
    /// <param name="requestContext"></param>
    /// <param name="directory"></param>
    /// <param name="file"></param>
    /// <param name="filename"></param>
    /// <exception cref="Exception"></exception>
    protected virtual FileStorageEntity StoreNewFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, FileInfo file, string filename)
    {
      // Checks the directory type again because StoreNewFile is virtual and protected, so it can
      // be called without going through AddFile.
      if (directory != null)
      {
        if (directory.NodeType != eFileStorageNodeType.Dir)
        {
          throw new Exception("Node is not a directory");
        }
      }
      // A null directory checks write access on the root.
      if (!ValidateWriteAccess(entityHelper, requestContext, directory))
      {
        throw new Exception("Access denied");
      }
      if (filename == null)
      {
        filename = file.Name;
      }

      FileStorageEntity newFileNode = new FileStorageEntity()
      {
        NodeType = eFileStorageNodeType.File,
        Name = filename,
        Length = file.Length,
        DateCreated = DateTime.Now,
        DateModified = DateTime.Now,
        Revision = 1,
        FkMimetype = GetMimetypeId(entityHelper, file.MimeType()),
        PkId = directory?.Id
      };
      // Saved before the disk work because the new row's Id names its storage folder. For example,
      // id 42 stores revision 1 at StorageRoot/StoragePath/42/1.
      newFileNode.Save(entityHelper);

      FileInfo? newFsFile = newFileNode.GetProposedFileInfo(this);
      // The storage directory of the new file's id is created when it is missing.
      if (!IOHelper.DirectoryExists(newFsFile.DirectoryName))
      {
        Directory.CreateDirectory(newFsFile.DirectoryName);
      }

      // A leftover file at the target path is removed first, so File.Copy below does not fail on
      // an existing target.
      if (newFsFile.Exists)
      {
        try
        {
          newFsFile.Delete();
        }
        catch
        {
          Logger?.LogDebug("File already exists on disc, and can't be deleted: " + newFsFile.FullName);
          throw new Exception("File already exists on disc, and can't be deleted");
        }
      }

      // Inside a transaction, the copy runs just before commit, so nothing is written to disk
      // while the transaction can still add work. The source is copied, not moved, so the
      // temporary file stays.
      if (entityHelper.InTransaction)
      {
        entityHelper.OnBeforeCommit += () =>
        {
          File.Copy(file.FullName, newFsFile.FullName);
        };
      }
      else
      {
        File.Copy(file.FullName, newFsFile.FullName);
      }

      // Logged as an Add for the new node's id, inside the same entityHelper as the row.
      MutationLogger.Log(requestContext, entityHelper, MutationLoggingFileSource, newFileNode.Id, TypeOfMutation.Add);

      return newFileNode;
    }

    /// <summary>
    /// Returns null when MimetypeHelper gives back no existing mimetype, so the node is stored
    /// without a mimetype key.
    /// </summary>
    protected virtual uint? GetMimetypeId(EntityHelper helper, string mimetypeStr)
    {
      var mimetype = MimetypeHelper.ValidateMimetypeInDB(helper, mimetypeStr);
      if (mimetype.Exists())
      {
        return mimetype.Id;
      }
      return null;
    }

    /// <summary>
    /// Overwrites a single FileStorageEntity and the stored file
    /// </summary>
    /// <param name="entityHelper"></param>
    /// <param name="tempFile"></param>
    public virtual FileStorageEntity OverwriteFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, TempFileInfoActivity tempFile)
    {
      // Passes the temporary file on disk. Its name is ignored because an overwrite keeps the
      // node's name.
      return OverwriteFile(entityHelper, requestContext, fileEntity, tempFile.TemporaryFile);
    }

    /// <summary>
    /// Replaces the content of a live file and raises its revision by one. The old content is kept
    /// as a history row and file when revisions are enabled, and removed otherwise.
    /// </summary>
    public virtual FileStorageEntity OverwriteFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, FileInfo file)
    {
      // Reloads the row through GetFileEntity, so the update works on current values and stops on
      // deleted files, history rows or read-denied callers.
      if (!(fileEntity = GetFileEntity(entityHelper, requestContext, fileEntity.Id)).Exists())
      {
        throw new Exception("None existing file");
      }
      // Write access is required on the parent directory, on top of GetFileEntity's read check.
      if (ValidateAccess(entityHelper, requestContext, fileEntity.PkId) != FileStorageAccess.Write)
      {
        throw new Exception("Access denied");
      }
      // Rows without a creation date take their last modification date, so the history copy below
      // carries a creation date as well.
      if (fileEntity.DateCreated == null)
      {
        fileEntity.DateCreated = fileEntity.DateModified;
      }

      // Captured before Revision is incremented, so it points at the file that is about to be
      // superseded.
      FileInfo currentRevision = fileEntity.GetProposedFileInfo(this);

      // Every non-key column is copied, so the history row keeps the old Revision and its path
      // resolves to the old file. For example, with file 42 at revision 3, the copy gets PkHistory
      // 42 and Revision 3, which is .../42/3, and the live row moves to revision 4 at .../42/4.
      if (Settings.AllowCreateRevisions)
      {
        FileStorageEntity dublicateNode = new FileStorageEntity();
        foreach (iMetaDataField field in FileStorageFields.Table)
        {
          if (!field.PrimaryKey)
          {   //Dont copy Primary key
            dublicateNode.SetValue(field, fileEntity[field]);
          }
        }
        dublicateNode.PkHistory = fileEntity.Id;
        dublicateNode.DateModified = DateTime.Now;
        dublicateNode.Save(entityHelper);
      }


      fileEntity.Length = file.Length;
      fileEntity.DateModified = DateTime.Now;
      fileEntity.FkMimetype = GetMimetypeId(entityHelper, file.MimeType());
      fileEntity.FkAccount = requestContext.Account.Id;
      // The increment changes the path that GetProposedFileInfo returns, so the new content never
      // overwrites the old revision's file.
      fileEntity.Revision += 1;
      fileEntity.Save(entityHelper);

      FileInfo? newRevision = fileEntity.GetProposedFileInfo(this);

      // Read now, so the deferred handler works from the state at this point rather than at commit
      // time.
      bool fileExists = newRevision.Exists;
      // The disk steps run just before commit inside a transaction, and immediately otherwise. In
      // both cases the new content is moved, not copied, so the source file is gone afterwards.
      if (entityHelper.InTransaction)
      {
        entityHelper.OnBeforeCommit += () =>
        {
          if (fileExists)
          {
            File.Delete(newRevision.FullName);
          }
          IOHelper.MoveFile(file.FullName, newRevision.FullName);
          // Without revisions, no history row points at the old file, so it is deleted.
          if (!Settings.AllowCreateRevisions)
          {
            File.Delete(currentRevision.FullName);
          }
        };
      }
      else
      {
        if (fileExists)
        {
          File.Delete(newRevision.FullName);
        }
        IOHelper.MoveFile(file.FullName, newRevision.FullName);
        if (!Settings.AllowCreateRevisions)
        {
          File.Delete(currentRevision.FullName);
        }
      }

      MutationLogger.Log(requestContext, entityHelper, MutationLoggingFileSource, fileEntity.Id, TypeOfMutation.Edit);

      // Re-read through GetFileEntity, which repeats the access check and returns the stored
      // revision.
      return GetFileEntity(entityHelper, requestContext, fileEntity.Id);
    }

    /// <summary>
    /// Only live, non-deleted files can be renamed, because the node is loaded through
    /// GetFileEntity. The disk path uses the id and revision, not the name, so no file moves.
    /// </summary>
    public virtual FileStorageEntity RenameNode(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, string name)
    {
      if (name.FilenameInvalidCharacters())
      {
        throw new Exception("Filename contains illegal characters. File won't be renamed");
      }
      if (!(fileEntity = GetFileEntity(entityHelper, requestContext, fileEntity.Id)).Exists())
      {
        throw new Exception("None existing file");
      }
      if (ValidateAccess(requestContext, fileEntity.PkId) != FileStorageAccess.Write)
      {
        throw new Exception("Access denied");
      }
      // The pattern is not anchored, so one ASCII letter or digit anywhere is enough. For example,
      // "---" is rejected and "-a-" is accepted.
      if (!minimumFilename.IsMatch(name))
      {
        throw new Exception("Invalid name");
      }
      // The name must be unique among the live files under the same parent, as AddFile looks them
      // up; deleted rows and history rows don't count.
      if (entityHelper.Count<FileStorageEntity>(FileStorageFields.Id != fileEntity.Id & FileStorageFields.Name == name & FileStorageFields.PkId == fileEntity.PkId & FileStorageFields.PkHistory == null & FileStorageFields.NodeType == eFileStorageNodeType.File & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == 0)) > 0)
      {
        throw new Exception("Filename exists");
      }

      // Updates the row by id with the new name and timestamp, without loading the entity again.
      entityHelper.UpdateDirect<FileStorageEntity>(new FileStorageEntity() { Name = name, DateModified = DateTime.Now }, FileStorageFields.Id == fileEntity.Id);

      return GetFileEntity(entityHelper, requestContext, fileEntity.Id);
    }

    #endregion

    #region Permissions

    /// <summary>
    /// Lists the permission rules attached to pager.FkNode with their authorization joined in. Only
    /// callers with Write on that node may see them.
    /// </summary>
    public virtual List<SimpleFileStoragePermissionsViewModel> PermissionsOverview(CmsRequestContext requestContext, PermissionsAutoloadModel pager)
    {
      uint? fkNode = pager.FkNode;
      using (EntityHelper entityHelper = EntityHelper.Create())
      {
        if (ValidateAccess(requestContext, fkNode) != FileStorageAccess.Write)
        {
          throw new NotAuthorizedException();
        }

        var fields = EntityProjector<SimpleFileStoragePermissionsViewModel>.CreateFromModel();
        var query = new Query().SetTable(FileStorageAccessFields.Table)
          .AddJoin(FileStorageAccessFields.Relations.Authorization, JoinType.Left)
          .AddCondition(FileStorageAccessFields.FkFileStorage == fkNode);

        return fields.Merge(entityHelper, query);
      }
    }
    /// <summary>
    /// Opens its own EntityHelper and disposes it after the lookup.
    /// </summary>
    public virtual SimpleFileStoragePermissionsViewModel PermissionsDetails(CmsRequestContext requestContext, SimpleFileStoragePermissionsModel model)
    {
      using (EntityHelper entityHelper = EntityHelper.Create())
      {
        return PermissionsDetails(entityHelper, requestContext, model);
      }
    }

    /// <summary>
    /// The rule is loaded first, and then Write is required on the node it belongs to. A missing
    /// rule throws before any access check.
    /// </summary>
    public virtual SimpleFileStoragePermissionsViewModel PermissionsDetails(EntityHelper entityHelper, CmsRequestContext requestContext, SimpleFileStoragePermissionsModel model)
    {
      var fields = EntityProjector<SimpleFileStoragePermissionsViewModel>.CreateFromModel();
      var query = new Query().SetTable(FileStorageAccessFields.Table)
        .AddJoin(FileStorageAccessFields.Relations.Authorization, JoinType.Left)
        .AddCondition(FileStorageAccessFields.Id == model.Id)
        .AddGroupingAndFields(fields);

      var permission = fields.Merge(entityHelper, query).FirstOrDefault();
      if (permission == null)
      {
        throw new Exception("Permission doesn't exist");
      }
      if (ValidateAccess(requestContext, permission.FkNode) != FileStorageAccess.Write)
      {
        throw new Exception("Not authorized");
      }
      return permission;
    }

    /// <summary>
    /// Saves in its own transaction, commits, then reads the rule back. PermissionsDetails checks
    /// access again on the stored node.
    /// </summary>
    public virtual SimpleFileStoragePermissionsViewModel PermissionsSave(CmsRequestContext requestContext, SimpleFileStoragePermissionsViewModel model)
    {
      using (EntityHelper entityHelper = EntityHelper.Create())
      {
        entityHelper.Transaction();

        FileStorageAccessEntity fileStorageAccess = PermissionsSaveEntity(entityHelper, requestContext, model);

        entityHelper.Commit();

        return PermissionsDetails(entityHelper, requestContext, new SimpleFileStoragePermissionsModel()
        {
          Id = fileStorageAccess.Id
        });

      }
    }

    /// <summary>
    /// Creates a rule when model.Id matches none, otherwise updates the existing one. The caller
    /// must own the transaction, so the cache reset can be tied to its commit.
    /// </summary>
    protected virtual FileStorageAccessEntity PermissionsSaveEntity(EntityHelper entityHelper, CmsRequestContext requestContext, SimpleFileStoragePermissionsViewModel model)
    {
      if (!entityHelper.InTransaction)
      {
        throw new Exception("Not in transaction");
      }

      if (ValidateAccess(requestContext, model.FkNode) != FileStorageAccess.Write)
      {
        throw new Exception("Not authorized");
      }
      var original = entityHelper.FetchEntity<FileStorageAccessEntity>(FileStorageAccessFields.Id == model.Id) ?? new FileStorageAccessEntity() { DateCreated = DateTime.Now };
      // An existing rule also needs write access on the node it belongs to now.
      if (original.Exists() && ValidateAccess(requestContext, original.FkFileStorage) != FileStorageAccess.Write)
      {
        throw new Exception("Not authorized");
      }

      // These assignments can move an existing rule to another node. That is why both the target
      // node and the rule's current node need Write.
      original.FkFileStorage = model.FkNode;
      original.Access = model.Access;
      original.FkAuthorization = model.FkAuthentication;
      // A missing Inherit value is stored as false.
      original.Inherit = model.Inherit ?? false;

      // Callers other than the system account and the admin roles may only grant an authorization
      // they hold themselves. For example, a user outside group 7 cannot save a rule for group 7.
      if (requestContext.Account != SessionHelper.SessionProvider.SystemAccount)
      {
        if (original.FkAuthorization.HasValue && !requestContext.IsAuthorized(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.FileStorageAdmin))
        {
          if (!requestContext.IsAuthorized(original.FkAuthorization.Value))
          {
            throw new Exception("Not allowed to set this authorization");
          }
        }
      }

      // Unchanged rules are not saved and do not trigger a cache reset.
      if (original.IsDirty)
      {
        original.DateModified = DateTime.Now;
        original.Save(entityHelper);

        entityHelper.OnCommitSuccesfull += ResetCache;
      }

      return original;
    }
    /// <summary>
    /// Deletes one permission rule in its own transaction. Write is required on the node the rule
    /// belongs to.
    /// </summary>
    public virtual bool PermissionsDelete(CmsRequestContext requestContext, SimpleFileStoragePermissionsViewModel model)
    {
      using (EntityHelper entityHelper = EntityHelper.Create())
      {
        entityHelper.Transaction();
        // Registered before the checks. If a check throws, Commit is never reached, so the reset
        // does not run from here.
        entityHelper.OnCommitSuccesfull += ResetCache;
        FileStorageAccessEntity original = entityHelper.FetchEntity<FileStorageAccessEntity>(FileStorageAccessFields.Id == model.Id);
        if (!original.Exists())
        {
          throw new Exception("Permission doesn't exist");
        }

        if (ValidateAccess(requestContext, original.FkFileStorage) != FileStorageAccess.Write)
        {
          throw new Exception("Not authorized");
        }

        // The result of Delete is returned as this method's bool.
        var id = entityHelper.Delete(original);
        entityHelper.Commit();
        return id;
      }
    }

    #endregion

    #region Trashcan
    #region Purge

    /// <summary>
    /// Delete existing directories/files that allready have a node deleted flaged.
    /// Also those nodes historical revisions
    /// Clear the database, from removed nodes
    /// 
    /// If this method is called, it's also removing nodes that were deleted withn the same transaction
    /// This is because the parent node will be marked as deleted with a corresponding fk__deleted
    /// so those will also be committed in the same transaction
    /// </summary>
    /// <param name="entityHelper"></param>
    /// <param name="requestContext"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public virtual bool Purge(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path)
    {
      // A path that doesn't resolve returns null from GetDirectoryEntity and is turned into an
      // exception here. A denied directory throws inside GetDirectoryEntity.
      FileStorageEntity? directory = GetDirectoryEntity(entityHelper, requestContext, path);
      if (!directory.Exists())
      {
        throw new Exception("Directory not found");
      }

      return Purge(entityHelper, requestContext, directory.Id);
    }
    /// <summary>
    /// The caller must supply the transaction. A null fkNode purges under every root-level node,
    /// while an unknown id returns false instead of throwing.
    /// </summary>
    public virtual bool Purge(EntityHelper entityHelper, CmsRequestContext requestContext, uint? fkNode)
    {
      if (!entityHelper.InTransaction)
      {
        throw new Exception("Not in a transaction");
      }
      entityHelper.OnCommitSuccesfull += ResetCache;

      // The root branch checks write access on the root once, then starts one walk per root-level
      // node, each with its own LoopDetection.
      if (fkNode == null)
      {
        //Root nodes
        if (ValidateWriteAccess(entityHelper, requestContext, null) == false)
        {
          throw new Exception("Not authorized");
        }
        var nodes = entityHelper.FetchCollection<FileStorageEntity>(FileStorageFields.PkHistory == null & FileStorageFields.PkId == null);
        foreach (var node in nodes)
        {
          PurgeEntitiesRecursive(entityHelper, requestContext, node, false, new LoopDetection());
        }
      }
      else
      {
        // Fetched by id alone, so any node type reaches PurgeEntitiesRecursive, which rejects
        // history rows and unknown types.
        FileStorageEntity? node = entityHelper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == fkNode);
        if (node == null)
        {
          return false;
        }

        PurgeEntitiesRecursive(entityHelper, requestContext, node, false, new LoopDetection());
      }
      return true;
    }

    /// <summary>
    /// Walks a subtree and removes only rows that are flagged Deleted or that get parentDeleted
    /// true from their caller. A removed file also loses its history rows, and its storage folder
    /// is deleted after commit.
    /// </summary>
    protected virtual void PurgeEntitiesRecursive(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity entity, bool parentDeleted, LoopDetection loopDetector)
    {
      // Runs before the existence check. A node reached twice in one walk throws here.
      if (!loopDetector.Add(entity.Id))
      {
        throw new Exception("Loop detected");
      }
      if (!entity.Exists())
      {
        throw new Exception("None existing entity");
      }
      // History rows are handled only through their live file, whose delete covers PkHistory.
      if (entity.PkHistory != null)
      {
        throw new Exception("Can't deal with revision version of entity");
      }

      if (!ValidateWriteAccess(entityHelper, requestContext, entity))
      {
        throw new Exception("Not authorized");
      }

      switch (entity.NodeType)
      {
        case eFileStorageNodeType.Dir:
          // Deleted children are included here, unlike in the listing queries, because flagged
          // rows are exactly what this walk removes.
          var childrenList = entityHelper.FetchCollection<FileStorageEntity>(FileStorageFields.PkId == entity.Id & FileStorageFields.PkHistory == null);

          foreach (var child in childrenList)
          {
            // Each child receives its own Deleted flag OR the flag this call received. For
            // example, a flagged child file of an unflagged directory is purged, while an
            // unflagged one is kept.
            PurgeEntitiesRecursive(entityHelper, requestContext, child, child.Deleted == true || parentDeleted, loopDetector);
          }
          // Children are handled before this check, so flagged descendants are purged even when
          // the directory itself stays.
          if (!parentDeleted && entity.Deleted != true)
          {
            return;
          }

          entityHelper.Delete(entity);

          break;

        case eFileStorageNodeType.File:
          {
            if (!parentDeleted && entity.Deleted != true)
            {
              return;
            }

            // Taken before the rows are deleted. It is the folder holding every revision of this
            // file.
            DirectoryInfo? fileDir = entity.GetProposedDirectoryInfo(this);

            //Acctual file
            entityHelper.DeleteEntities<FileStorageEntity>(FileStorageFields.Id == entity.Id | FileStorageFields.PkHistory == entity.Id);

            // A missing folder means there is nothing on disk to remove, so no callback is
            // registered.
            if (!fileDir.Exists)
            {
              return;
            }

            string path = fileDir.FullName;
            // The folder is removed only after a successful commit, so a rollback leaves every
            // revision on disk.
            entityHelper.OnCommitSuccesfull += () =>
            {
              DeleteDirectoryIncludingFiles(path);
            };
            break;
          }

        default:
          throw new Exception("Invalid node type");
      }
    }

    /// <summary>
    /// Deletes the folder and all its contents. Errors are logged and not rethrown, because this
    /// runs after the database changes have already been committed.
    /// </summary>
    protected void DeleteDirectoryIncludingFiles(string fullpath)
    {
      try
      {
        Directory.Delete(fullpath, true);
      }
      catch (Exception newException)
      {
        Logger?.LogError(newException, "Exception deleting {Fullpath}", fullpath);
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Generates a file info of the entities current files on disk
    /// </summary>
    /// <param name="fileEntity"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public virtual FileStorageFileModel AsFileStorageModel(FileStorageEntity fileEntity)
    {
      // A missing entity gives null, and a directory throws.
      if (!fileEntity.Exists())
      {
        return null;
      }
      if (fileEntity.NodeType != eFileStorageNodeType.File)
      {
        throw new Exception("Node is not a file");
      }

      // Mimetype is looked up by FkMimetype in MimetypeHelper.List and stays null when nothing
      // matches. File points at the current revision's path.
      FileStorageFileModel? fsModel = new FileStorageFileModel()
      {
        Id = fileEntity.Id,
        Filename = fileEntity.Name,
        FkMimetype = fileEntity.FkMimetype,
        Mimetype = MimetypeHelper.List.Where(m => m.Id == fileEntity.FkMimetype).Select(m => m.Mimetype).FirstOrDefault(),
        Revision = fileEntity.Revision,
        File = fileEntity.GetProposedFileInfo(this)
      };
      return fsModel;
    }

    /// <summary>
    /// Generates a file info of the entities current files on disk
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public virtual FileInfo GetProposedFileInfo(FileStorageEntity entity)
    {
      if (entity.NodeType != eFileStorageNodeType.File)
      {
        throw new Exception("Not a file node");
      }

      // The path is StorageRoot/StoragePath/{id}/{revision}. History rows use PkHistory, so every
      // revision of a file shares one folder. For example, file 42 at revision 2 resolves to
      // .../42/2.
      return PathHelpers.FileInfo(
        PathHelpers.Normalize(
          StorageRoot,
          StoragePath,
          (entity.PkHistory ?? entity.Id).ToString(),
          entity.Revision.ToString()));
    }

    /// <summary>
    /// Generates a file info of the entities current files on disk
    /// </summary>
    /// <param name="fileNode"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public virtual FileInfo GetProposedFileInfo(SimpleFileStorageNodeModel fileNode)
    {
      if (fileNode.NodeType != eFileStorageNodeType.File)
      {
        throw new Exception("Not a file node");
      }

      // Same layout as the entity overload, with FkNode standing in for the entity's Id.
      return PathHelpers.FileInfo(
        PathHelpers.Normalize(
          StorageRoot,
          StoragePath,
          (fileNode.PkHistory ?? fileNode.FkNode).ToString(),
          fileNode.Revision.ToString()));
    }

    /// <summary>
    /// Generates a directoryinfo pointing to the entities proposed directory
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public virtual DirectoryInfo GetProposedDirectoryInfo(FileStorageEntity entity)
    {
      // Accepts only File nodes and returns the folder holding all their revisions.
      // PurgeEntitiesRecursive deletes that folder.
      if (entity.NodeType != eFileStorageNodeType.File)
      {
        throw new Exception("Not a directory node");
      }

      return new DirectoryInfo(
        PathHelpers.Normalize(
          StorageRoot,
          StoragePath,
          (entity.PkHistory ?? entity.Id).ToString()));
    }

    #endregion
    #endregion

    #region Privates

    /// <summary>
    /// Case-insensitive and unanchored. RenameNode uses it to require at least one ASCII letter or
    /// digit in a new name.
    /// </summary>
    protected static Regex minimumFilename = new Regex("[a-z0-9]{1,}", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    #endregion CHILDS

    /// <summary>
    /// Forwards to the directory node cache. This is the only place the service calls ForceUpdate
    /// instead of ResetCache.
    /// </summary>
    public void ForceUpdate()
    {
      DirectoryNodeCache.ForceUpdate();
    }
  }
}
