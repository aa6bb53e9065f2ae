/*
 * Resolves the effective access level for a node in a file storage tree. A node's own permission
 * entries are matched first, and only if none of them yield a value is the parent chain walked
 * upward, with the original node passed along as the source. Entries marked as not inherited count
 * only on that source node. Matches from one node are combined by taking the higher enum value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Common.Extensions;
using QuaraNo.Cms.Extensions.RequestContext;
namespace QuaraNo.Cms.FileStorage.Common.Nodes
{
    public class FileStorageRelation
    {
        public FileStorageNode Node { get; set; }
        /// <summary>
        /// Excluded from data-contract serialization, so a serialized tree carries only the
        /// downward Children links.
        /// </summary>
        [IgnoreDataMember]
        public FileStorageRelation ParentNode { get; set; }
        public List<FileStorageRelation> Children { get; set; }

        /// <summary>
        /// Walks upward one parent at a time and returns the first non-null result. A deleted node
        /// at any level of the walk throws, including an ancestor reached by the recursion. A null
        /// result means no node on the chain had a matching entry.
        /// </summary>
        public FileStorageAccess? Access(CmsRequestContext request, FileStorageRelation source)
        {
            if (Node.Deleted)
            {
                throw new Exception("Directory node doesn't exist");
            }

            var access = this.GetHighestPermissionFromNode(request, source);
            if (access != null)
            {
                return access.Value;
            }

            if (ParentNode != null)
            {
                // The same source is passed unchanged so that non-inherited entries on ancestors
                // stay excluded.
                if ((access = ParentNode.Access(request, source)) != null)
                {
                    return access.Value;
                }
            }

            return null;
        }

        public FileStorageAccess? GetHighestPermissionFromNode(CmsRequestContext requestContext, FileStorageRelation sourceNode)
        {
            return MatchPermissions(requestContext, Node.Permissions, this, sourceNode);
        }

        /// <summary>
        /// Skips entries with no Access value. An entry tied to an authorization counts only if the
        /// request holds that authorization. With no request context at all, such an entry adds
        /// Denied, which makes the result non-null and stops the caller's climb to the parent.
        /// </summary>
        public static FileStorageAccess? MatchPermissions(CmsRequestContext requestContext, List<FileStorageNodeAccess> permissions, FileStorageRelation currentNode, FileStorageRelation sourceNode)
        {
            if (permissions.IsEmpty())
            {
                return null;
            }

            FileStorageAccess? access = null;
            foreach (var entity in permissions)
            {
                if (entity.Access != null)
                {
                    if (entity.Inherit == false)
                    {
                        // A non-inherited entry applies only when the node being checked is the
                        // node access was requested for.
                        if (currentNode == null ||
                            currentNode == sourceNode)
                        { }
                        else
                        {
                            continue;
                        }
                    }

                    if (entity.FkAuthorization != null)
                    {
                        if (requestContext == null)
                        {
                            access = Highest(FileStorageAccess.Denied, access);
                            continue;
                        }

                        if (requestContext.IsAuthorized(entity.FkAuthorization.Value) == false)
                        {
                            continue;
                        }
                    }

                    access = entity.HighestPermission(access);
                }
            }

            return access;
        }

        /// <summary>
        /// Null acts as "no value yet": Highest(null, X) gives X and Highest(X, null) gives X.
        /// Otherwise the larger enum value wins, and on a tie the current value is kept.
        /// </summary>
        public static FileStorageAccess? Highest(FileStorageAccess? newValue, FileStorageAccess? currentValue)
        {
            if (newValue == null)
            {
                return currentValue;
            }

            if (currentValue == null)
            {
                return newValue;
            }

            if (newValue.Value > currentValue.Value)
            {
                return newValue;
            }

            return currentValue;
        }
    }
}
