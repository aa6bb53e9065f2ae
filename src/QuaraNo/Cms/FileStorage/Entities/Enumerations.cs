using System;
using System.ComponentModel;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Entities
{
    /// <summary>
    /// Write is 3, so it contains the Read bit 0x1 and a check for Read also passes for Write.
    /// Denied is 0, the default value, so an unset FileStorageAccess means no access.
    /// </summary>
    public enum FileStorageAccess
    {
        /// <summary>Permissions to read files.</summary>
        Read = 0x1,
        /// <summary>Permissions to create, write and read file.</summary>
        Write = 3,
        /// <summary>Permissions are denied.</summary>
        Denied = 0,
    }

    /// <summary>
    /// Values start at 1 and run in order, Id = 1 through Inherit = 8. Inserting or reordering
    /// members shifts every later index.
    /// </summary>
    [EnumEntityFieldReference(typeof(FileStorageAccessFields))]
    public enum FileStorageAccessFieldIndex
    {
        ///<summary>Id. </summary>
        Id = 1,
        ///<summary>FkFileStorage. </summary>
        FkFileStorage,
        ///<summary>FkAccount. </summary>
        FkAccount,
        ///<summary>FkAuthorization. </summary>
        FkAuthorization,
        ///<summary>Access. </summary>
        Access,
        ///<summary>DateCreated. </summary>
        DateCreated,
        ///<summary>DateModified. </summary>
        DateModified,
        ///<summary>Inherit. </summary>
        Inherit,
    }

    /// <summary>
    /// FkPassport keeps slot 8 so the following values stay put. Obsolete with error true makes any
    /// use a compile error.
    /// </summary>
    [EnumEntityFieldReference(typeof(FileStorageFields))]
    public enum FileStorageIndex
    {
        ///<summary>Id. </summary>
        Id = 1,
        ///<summary>PkId. </summary>
        PkId,
        ///<summary>Name. </summary>
        Name,
        ///<summary>Description. </summary>
        Description,
        ///<summary>NodeType. </summary>
        NodeType,
        ///<summary>DateModified. </summary>
        DateModified,
        ///<summary>FkMimetype. </summary>
        FkMimetype,
        ///<summary>FkPassport. </summary>
        [Obsolete("Replace with FkAccount", true)]
        FkPassport,
        ///<summary>PkHistory. </summary>
        PkHistory,
        ///<summary>Revision. </summary>
        Revision,
        ///<summary>Deleted. </summary>
        Deleted,
        ///<summary>DateCreated. </summary>
        DateCreated = 14,
        ///<summary>Length. </summary>
        Length ,
        ///<summary>FkAccount. </summary>
        FkAccount,
        ///<summary>OwnershipRole. </summary>
        OwnershipRole,
        ///<summary>FkOwnerGroup. </summary>
        FkOwnerGroup,

    }

    /// <summary>Enumeration definition with multiple options</summary>
    public enum eFileStorageNodeType
    {
        /// <summary>Directory</summary>
        Dir = 1,
        /// <summary>File</summary>
        File = 2,
    }

    /// <summary>
    /// Undefined is 0, so a node whose role was never set reads as Undefined.
    /// </summary>
    public enum FileStorageNodeOwnershipRole
    {
        Undefined = 0,
        Restricted = 1
    }
}
