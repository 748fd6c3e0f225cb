/*
 * Builds a graph of points whose neighbours sit in per-node arrays and may form cycles. It answers
 * queries over the part reachable from a node: a node at a point, all nodes near a point, every
 * reachable node, the nearest one, segment pairs for drawing, and the neighbour that best follows
 * a direction. Traversals are depth first and keep a throwaway Node whose nodes array serves as
 * the visited set. The find and list walks share one static call counter, which their public entry
 * points reset, and give up past 1000 calls.
 */
using UnityEngine;
using System.Collections;

public class Node
{
		/// <summary>
		/// Counts calls across the whole current walk, not depth, and is shared by all nodes. Once
		/// it passes 1000, every further call of that walk returns null, so larger graphs come back
		/// cut short.
		/// </summary>
		static float recursionCount = 0;

		public Vector3 point;
		public Node[] nodes;
		public string name;

		public Node (Vector3 point, string name)
		{
				this.point = point;
				this.name = name;
		}

		public Node (Vector3 point)
		{
				this.point = point;
		}

		public Node (Vector3 point, Node[] nodes)
		{
				this.point = point;
				this.nodes = nodes;
		}

		public bool hasNode (Node node)
		{
				if (node == null) {
						return false;
				}
				// Matches by reference, not by point.
				if (nodes != null) {
						foreach (Node n in nodes) {
								if (n == node) {
										return true;
								}
						}
				}
				return false;
		}

		public bool hasNode (Vector3 point)
		{
				if (nodes != null) {
						foreach (Node n in nodes) {
								// Unity's Vector3 == tolerates tiny differences, so nearly equal
								// points match.
								if (n != null && n.point == point) {
										return true;
								}
						}
				}
				return false;
		}

		public void addNodes (Node[] nodeList)
		{
				if (nodeList != null) {
						if (nodes == null) {
								// An empty node adopts the caller's array itself, duplicates and
								// nulls included.
								nodes = nodeList;
						} else {
								ArrayList list = new ArrayList ();
								for (int i = 0; i < nodeList.Length; i++) {
										// Each entry is checked against the existing array only,
										// so a node repeated in nodeList, or a null, is appended
										// each time.
										if (!hasNode (nodeList [i])) {
												list.Add (nodeList [i]);
										}
								}
								if (list.Count > 0) {
										Node[] old = nodes;
										nodes = new Node[old.Length + list.Count];
										old.CopyTo (nodes, 0);
										for (int i = 0; i < list.Count; i++) {
												nodes [old.Length + i] = (Node)list [i];
										}
								}
						}
				}
		}

		public void addNode (Node node)
		{
				if (node != null) {
						addNodes (new Node[]{ node });
				}
		}
	
		public Node findNode (Vector3 point)
		{
				recursionCount = 0;
				return findNode (this, point);
		}

		private static Node findNode (Node enterNode, Vector3 point, Node passedNodes)
		{
				recursionCount++;
				if (recursionCount > 1000) {
						Debug.LogError ("Node: overcycling!");
						return null;
				}
		
				// A node already visited ends this branch with null. Otherwise it joins the
				// visited set before its point is tested, and the first match in depth-first array
				// order is returned.
				if (passedNodes != null) {
						foreach (Node node in passedNodes.nodes) {
								if (node == enterNode) {
										return null;
								}
						}
						passedNodes.addNode (enterNode);
				} else {
						passedNodes = new Node (Vector3.zero, new Node[]{ enterNode });
				}
	
				if (enterNode.point == point) {
						return enterNode;
				}
				if (enterNode.nodes != null) {
						foreach (Node node in enterNode.nodes) {
								Node n = findNode (node, point, passedNodes);
								if (n != null) {
										return n;
								}
						}
				}
				return null;
		}

		public static Node findNode (Node enterNode, Vector3 point)
		{
				recursionCount = 0;
				return findNode (enterNode,point, null);
		}

		public Vector3[] collectLines ()
		{
				return collectLines (this, null);
		}

		private static Vector3[] collectLines (Node node, Node passedNodes)
		{
				if (node == null || node.nodes == null) {
						return null;
				}
				if (passedNodes != null && passedNodes.hasNode (node)) {
						return null;
				}

				if (passedNodes != null) {
						passedNodes.addNode (node);
				} else {
						passedNodes = new Node (Vector3.zero, new Node[]{ node });
				}

				// A node with k neighbours emits k segments as 2k points, node then neighbour; a
				// leaf returns null, but its segment came from its parent. Example: A and B linked
				// both ways give 4 points, A-B then B-A, because B is not yet visited when A
				// recurses.
				Vector3[] points = new Vector3[node.nodes.Length * 2];
				for (int i = 0; i < node.nodes.Length; i++) {
						points [i * 2] = node.point;
						points [i * 2 + 1] = node.nodes [i].point;
				}
	
				ArrayList childLines = new ArrayList ();
				for (int i = 0; i < node.nodes.Length; i++) {
						childLines.Add (collectLines (node.nodes [i], passedNodes));
				}
				if (childLines.Count > 0) {
						for (int i = 0; i < childLines.Count; i++) {
								Vector3[] childPoints = (Vector3[])childLines [i];
								if (childPoints != null) {
										Vector3[] old = points;
										points = new Vector3[points.Length + childPoints.Length];
										old.CopyTo (points, 0);
										childPoints.CopyTo (points, old.Length);
								}
						}
				}

				return points;
		}


		public Node[] findNodes (Vector3 point)
		{
				return findNodes (point, 0);
		}

		public Node[] findNodes (Vector3 point,float precision)
		{
				recursionCount = 0;
				return findNodes (this, point, null, precision);
		}

		private static bool isNearPoints (Vector3 p1, Vector3 p2, float maxDist)
		{
				// Precision 0 asks for equal points; otherwise any distance up to maxDist counts,
				// so points 0.3 apart are near for 0.5.
				if (maxDist == 0 && p1 == p2) {
						return true;
				}
				if ((p2 - p1).magnitude <= maxDist) {
						return true;
				}
				return false;
		}

		private static Node[] findNodes (Node enterNode, Vector3 point, Node passedNodes, float precision)
		{
				recursionCount++;
				if (recursionCount > 1000) {
						Debug.LogError ("Node: overcycling!");
						return null;
				}
		
				if (passedNodes != null) {
						foreach (Node node in passedNodes.nodes) {
								if (node == enterNode) {
										return null;
								}
						}
						passedNodes.addNode (enterNode);
				} else {
						passedNodes = new Node (Vector3.zero, new Node[]{ enterNode });
				}
	
				// A match returns at once without visiting its neighbours, so nodes reached only
				// through a matching node are not searched. Matches from the branches are
				// concatenated in depth-first order, or null when there are none.
				if (isNearPoints (enterNode.point, point, precision)) {
						return new Node[]{ enterNode };
				}
				Node[] found = null;
				if (enterNode.nodes != null) {
						foreach (Node node in enterNode.nodes) {
								Node[] n = findNodes (node, point, passedNodes, precision);
								if (n != null) {
										if (found != null) {
												Node[] old = found;
												found = new Node[old.Length + n.Length];
												old.CopyTo (found, 0);
												n.CopyTo (found, old.Length);
										} else {
												found = n;
										}
								}
						}
				}
				return found;
		}

		private static Node[] findNodes (Node enterNode, Vector3 point, Node passedNodes)
		{
				return findNodes (enterNode, point, passedNodes, 0);
		}
	
		public static Node[] findNodes (Node enterNode, Vector3 point)
		{
				recursionCount = 0;
				return findNodes (enterNode, point, null);
		}

		public Node[] getNodeList ()
		{
				return GetNodeList (this);
		}

		public static Node[] GetNodeList (Node enterNode)
		{
				recursionCount = 0;
				return GetNodeList (enterNode, null);
		}

		private static Node[] GetNodeList (Node enterNode, Node passedNodes)
		{
				recursionCount++;
				if (recursionCount > 1000) {
						Debug.LogError ("Node: overcycling!");
						return null;
				}
		
				if (passedNodes != null) {
						foreach (Node node in passedNodes.nodes) {
								if (node == enterNode) {
										return null;
								}
						}
						passedNodes.addNode (enterNode);
				} else {
						passedNodes = new Node (Vector3.zero, new Node[]{ enterNode });
				}
	
				// Each reachable node appears once, enterNode first, then each branch in neighbour
				// order.
				Node[] found = new Node[]{ enterNode };
				if (enterNode.nodes != null) {
						foreach (Node node in enterNode.nodes) {
								Node[] n = GetNodeList (node, passedNodes);
								if (n != null) {
										if (found != null) {
												Node[] old = found;
												found = new Node[old.Length + n.Length];
												old.CopyTo (found, 0);
												n.CopyTo (found, old.Length);
										} else {
												found = n;
										}
								}
						}
				}
				return found;
		}

		public Node GetNearestNode (Vector3 pos)
		{
				return GetNearestNode (this, pos);
		}
	
		public static Node GetNearestNode (Node enterNode, Vector3 pos)
		{
				Node nearestNode = null;
				float minDist = float.MaxValue;
				Node[] nodeList = enterNode.getNodeList ();
				foreach (Node node in nodeList) {
						float dist = (pos - node.point).magnitude;
						// Strict < keeps the first of equally distant nodes; enterNode itself is a
						// candidate.
						if (dist < minDist) {
								minDist = dist;
								nearestNode = node;
						}
				}
				return nearestNode;
		}

		public Vector3[] CollectAxis (Matrix4x4 matrix)
		{
				return CollectAxis (this, matrix);
		}

		public static Vector3[] CollectAxis (Node node, Matrix4x4 matrix)
		{
				Vector3[] axes = null;

				if (node != null && node.nodes != null && node.nodes.Length > 0) {
						axes = new Vector3[node.nodes.Length];

						Vector3 point0 = node.point;
						// Both ends go through MultiplyPoint before subtracting, so the matrix's
						// translation cancels; each axis is index-aligned with nodes.
						point0 = matrix.MultiplyPoint (point0);
						for (int i = 0; i < node.nodes.Length; i++) {
								Vector3 point1 = node.nodes [i].point;
								point1 = matrix.MultiplyPoint (point1);
								axes [i] = point1 - point0;
						}
			
				}

				return axes;
		}

		public Node GetNodeTo (Vector3 dir, Matrix4x4 matrix)
		{
				Node node = null;
				Vector3[] axis = this.CollectAxis (matrix);
				float projLen = 0;
				if (axis != null) {
						for (int i = 0; i < axis.Length; i++) {
								Vector3 currAxis = axis [i];
								Vector3 proj = Vector3.Project (dir, currAxis.normalized);
								float len = proj.magnitude;
								// The sum of two unit vectors is shorter than their difference
								// when they are more than 90 degrees apart, so a projection
								// pointing against the axis scores 0.
								if ((proj.normalized + currAxis.normalized).magnitude < (proj.normalized - currAxis.normalized).magnitude) {
										len = 0;
								}
								// Example: axes (1,0,0) and (0,1,0) with dir (2,1,0) score 2 and
								// 1, picking nodes[0]. Dir (-1,0,0) scores 0 on both and returns
								// null.
								if (len > projLen) {
										projLen = len;
										node = nodes [i];
								}
						}
				}

				return node;
		}

		public new string ToString ()
		{
				string msg = "none";
				if (nodes != null) {
						msg = "{";
						for (int i = 0; i < nodes.Length; i++) {
								// Null neighbours print as NULL rather than throwing.
								if (nodes [i] != null) {
										msg = msg + nodes [i].name + " ";
								} else {
										msg += "NULL ";
								}
						}
						msg += "}";
				}
		
				return "[name=" + name + ", point=" + point.ToString () + ", nodes=" + msg + "]";
		}
}
