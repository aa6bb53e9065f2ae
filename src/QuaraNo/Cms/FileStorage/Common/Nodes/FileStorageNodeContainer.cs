/*
 * Builds an in-memory directory tree from flat node rows and answers path, access and subtree
 * queries on it. Fill indexes the nodes by key and links each one to its parent. Nodes whose
 * parent chain loops back are set aside in CirculairReference, and nodes with a missing parent are
 * flagged deleted; deletion is then pushed down to all descendants. Fill must run before the other
 * members, since the lookups are unset until then. Access resolves a node's level through its
 * relation, then through inheritable top-level permissions, then through the configured default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;
using QuaraNo.Common.Extensions;

namespace QuaraNo.Cms.FileStorage.Common.Nodes
{
	public static class FileStorageNodeAccessExtensions
	{
		/// <summary>
		/// Compares this row's access level with currentValue through FileStorageRelation.Highest.
		/// </summary>
		public static FileStorageAccess? HighestPermission(this FileStorageNodeAccess permission, FileStorageAccess? currentValue)
		{
			return FileStorageRelation.Highest(permission.Access, currentValue);
		}
	}

	public class FileStorageNode
	{
		[FileStorageField(FileStorageIndex.Id)]
		[EntityProjector(true)]
		public uint FkNode { get; set; }
		
		[FileStorageField(FileStorageIndex.Name)]
		public string Name { get; set; }

		[FileStorageField(FileStorageIndex.Deleted)]
		public bool Deleted { get; set; }
	
		[FileStorageField(FileStorageIndex.PkId)]
		public uint? FkParentNode { get; set; }

		[EntityProjector]
		public List<FileStorageNodeAccess> Permissions { get; set; }
	}

	public class FileStorageNodeAccess
	{
		[FileStorageAccessField(FileStorageAccessFieldIndex.Id)]
		[EntityProjector(true)]
		public uint? Id { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.FkAuthorization)]
		public uint? FkAuthorization { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.Access)]
		public FileStorageAccess? Access { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.Inherit)]
		public bool? Inherit { get; set; }
	}

	public class FileStorageNodeContainer
	{
		public readonly FileStorageSettings Settings;

		public FileStorageNodeContainer(FileStorageSettings settings)
		{
			Settings = settings;
		}

		public virtual FileStorageAccess DefaultAccess { get => Settings.DefaultAccess; }

		/// <summary>
		/// Walks parent links from the node up to its root, then reverses the list so it runs root
		/// first; for C under B under A it returns A, B, C. An unknown key throws
		/// NodeNotFoundException.
		/// </summary>
		public List<FileStorageNode> GetPath(uint fkNode)
		{
			if (!NodesById.TryGetValue(fkNode, out var relation))
			{
				throw new NodeNotFoundException();
			}

			var path = new List<FileStorageNode>();
			for (var node = relation; node != null; node = node.ParentNode)
			{
				path.Add(node.Node);
			}

			path.Reverse();
			return path;
		}

		#region Internal
		protected virtual Dictionary<uint, FileStorageRelation> NodesById { get; set; }		
		protected virtual List<FileStorageRelation> RootNodes { get; set; }		
		protected virtual List<FileStorageNodeAccess> TopPermissions { get; set; }
		/// <summary>
		/// Nodes whose parent chain would loop; they stay in NodesById but get no parent and are
		/// not added to RootNodes.
		/// </summary>
		protected virtual List<FileStorageRelation> CirculairReference { get; set; }

		public virtual ContainerDebug Debug()
		{
			return new ContainerDebug(NodesById, RootNodes, TopPermissions, CirculairReference);
		}

		/// <summary>
		/// A null node means the top level: matching top permissions, else DefaultAccess. Otherwise
		/// the node's relation resolves access, then inheritable top permissions, then
		/// DefaultAccess; an unknown key throws.
		/// </summary>
		public virtual FileStorageAccess Access(CmsRequestContext request, uint? fkNode)
		{
			if(fkNode == null)
			{
				return FileStorageRelation.MatchPermissions(request, TopPermissions, null, null) ?? DefaultAccess;
			}
			FileStorageRelation fileNode = null;
			if(!NodesById.TryGetValue(fkNode.Value, out fileNode) || fileNode == null)
			{
				throw new Exception("Invalid node");
			}
			return fileNode.Access(request, fileNode) ?? GetDefaultPermission(request) ?? DefaultAccess;
		}

		protected virtual FileStorageAccess? GetDefaultPermission(CmsRequestContext requestContext)
        {
			FileStorageAccess? access = null;

			// Only rows with Inherit true take part; a null Inherit counts as false.
			if (!TopPermissions.IsEmpty())
			{
				access = FileStorageRelation.MatchPermissions(requestContext, TopPermissions.Where(p => p.Inherit ?? false).ToList(), null, null);
			}

			return access;
		}

		/// <summary>
		/// Follows the parent chain from parentItem and reports a loop when a key repeats or
		/// reaches fkNode itself. For example, linking 5 under 7, whose parent is 5: visited is
		/// {5}, 7 is added, then 5 is found and the method returns true.
		/// </summary>
		protected virtual bool HasCirculairReference(FileStorageRelation parentItem, uint fkNode)
		{
			var visitedNodes = new HashSet<uint>() { fkNode };
			for (var item = parentItem; item != null; item = item.ParentNode)
			{
				if (visitedNodes.Contains(item.Node.FkNode))
				{
					return true;
				}

				visitedNodes.Add(item.Node.FkNode);
			}

			return false;
		}

		public virtual FileStorageNodeContainer Fill(List<FileStorageNode> nodes, List<FileStorageNodeAccess> topPermissions)
		{		
			var roots = new List<FileStorageRelation>();
			List<FileStorageRelation> circulairReference = null;

			// ToDictionary throws on a duplicate FkNode, so each node key must appear only once in
			// the input.
			var nodesById = nodes.ToDictionary(n => n.FkNode, n => new FileStorageRelation
			{
				Node = n,
				ParentNode = null,
				Children = new List<FileStorageRelation>()
			});

			foreach (var relation in nodesById.Values)
			{
				var node = relation.Node;
				FileStorageRelation parentNode = null;

				// There are three cases. No parent key makes a root. A nonzero key found among the
				// loaded nodes links the pair, unless that would close a loop. Key 0, or a parent
				// absent from the list, flags the node deleted.
				if (node.FkParentNode == null)
				{
					// top-level node
					roots.Add(relation);
				}
				else if (node.FkParentNode != 0 && nodesById.TryGetValue(node.FkParentNode.Value, out parentNode))
				{
					// Checked before linking, so a skipped node never gets a ParentNode and the
					// linked tree stays free of loops; it is kept out of roots as well.
					if (HasCirculairReference(parentNode, relation.Node.FkNode))
					{
						(circulairReference ?? (circulairReference = new List<FileStorageRelation>())).Add(relation);
						continue;
					}
					relation.ParentNode = parentNode;
					parentNode.Children.Add(relation);
				}
				else
				{
					// Orphan flag; MarkDeletedRecursively below carries it down to the node's
					// children.
					node.Deleted = true;
				}

				
			}

			// Passes every node, not just the roots, so each deleted node at any depth marks its
			// whole subtree; nodes that are not deleted are not recursed into from here.
			MarkDeletedRecursively(nodesById.Values.ToList(), false);
			
			// The fields are assigned only after the build, so a Fill that throws leaves the
			// container's earlier collections in place.
			RootNodes = roots;
			NodesById = nodesById;
			
			TopPermissions = topPermissions;
			
			CirculairReference = circulairReference;
			return this;
		}

		/// <summary>
		/// Walks down from every deleted node so its whole subtree is flagged deleted under a
		/// deleted parent.
		/// </summary>
		protected virtual void MarkDeletedRecursively(List<FileStorageRelation> relations, bool parentDeleted)
		{
			if (relations.IsEmpty())
			{
				return;
			}

			foreach (var item in relations)
			{
				if (parentDeleted || item.Node.Deleted)
				{
					item.Node.Deleted = true;
					MarkDeletedRecursively(item.Children, true);
				}
			}
		}

		/// <summary>
		/// Returns the node's key followed by all descendant keys in depth-first preorder, or null
		/// for an unknown key. For A with children B (which has child C) and D, it gives A, B, C,
		/// D.
		/// </summary>
		public virtual List<uint> GetRelatedNodesRecursive(uint fkNode)
		{
			FileStorageRelation fileNode = null;
			if(!NodesById.TryGetValue(fkNode, out fileNode))
			{
				return null;
			}

			var res = new List<uint>();
			AddChildrenToList(res, fileNode);

			return res;
		}

		protected virtual void AddChildrenToList(List<uint> related, FileStorageRelation parent)
		{
			related.Add(parent.Node.FkNode);
			foreach (var item in parent.Children)
			{
				AddChildrenToList(related, item);
			}
		}

		
		/// <summary>
		/// Exposes the container's internal collections for diagnostics; it holds the same
		/// instances, not copies.
		/// </summary>
		public class ContainerDebug
		{
			public readonly Dictionary<uint, FileStorageRelation> NodesById;
			public readonly List<FileStorageRelation> RootNodes;
			public readonly List<FileStorageNodeAccess> TopPermissions;
			public readonly List<FileStorageRelation> CirculairReference;
		
			public ContainerDebug(Dictionary<uint, FileStorageRelation> nodesById, List<FileStorageRelation> rootNodes, List<FileStorageNodeAccess> topPermissions, List<FileStorageRelation> circulairReference)
			{
				NodesById = nodesById;
				RootNodes = rootNodes;
				TopPermissions = topPermissions;
				CirculairReference = circulairReference;
			}
		}
		#endregion
	}
}
