/*
 * Finds shortest routes over a graph of FactoryPathNode components and moves a position along
 * them. The constructor wraps each child node in a CalcNode and builds one undirected CalcBranch
 * per adjacent pair, weighted by the distance between local positions. SetCurrentNode must be
 * called first. FindRoot then runs Dijkstra outward from the chosen end node, so each reached
 * node's source points one step closer to that end. Move follows those source links from the
 * current node, advancing by speed on each call and reporting when the end is reached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  工房・建築の移動経路のクラス
/// </summary>
public class FactoryPath
{
	private class CalcNode
	{
		public enum NodeStatus
		{
			NotYet = 0,
			Temporary,
			Completed
		}
		
		public FactoryPathNode pathNode;
		
		// 終点までの最短距離
		// はじめは MAX にしておく
		public float calcDistance;
		
		// 戻る用のノード
		public CalcNode source;
		
		// 探索状態
		public NodeStatus status;
		
		public CalcNode(FactoryPathNode node)
		{
			pathNode = node;
		}
		
		/// <summary>
		/// Uses localPosition and drops z, so branch lengths are measured in the parent's local 2D
		/// space.
		/// </summary>
		public Vector2 position {
			get { return pathNode.transform.localPosition; }
		}
		
		public void Reset()
		{
			calcDistance = float.MaxValue;
			source = null;
			status = NodeStatus.NotYet;
		}
	}
	
	private class CalcBranch
	{
		public CalcNode nodeA;
		public CalcNode nodeB;
		public float distance;
		
		public CalcBranch(CalcNode a, CalcNode b)
		{
			nodeA = a;
			nodeB = b;
			distance = (nodeA.position - nodeB.position).magnitude;
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) {
				return false;
			}
			
			CalcBranch other = obj as CalcBranch;
			if (other == null) {
				return false;
			}
			
			return Equals(other);
		}
		
		public bool Equals(CalcBranch other)
		{
			if (other == null) {
				return false;
			}
			
			// Nodeは入れ替わることもある
			return 	(nodeA == other.nodeA && nodeB == other.nodeB) ||
					(nodeA == other.nodeB && nodeB == other.nodeA);
		}
	}
	
    // ノードのリスト
    private List<CalcNode> nodes;

    // ブランチのリスト
    private List<CalcBranch> branches;

    // 現在探索中のノード
    private CalcNode currentNode;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="gameObject">経路ノードを子に持つオブジェクト</param>
    public FactoryPath(GameObject gameObject)
    {
        // ノード用「FactoryPathNode」をアタッチしているオブジェクトを全て取得しnodes配列に入れる
        nodes = new List<CalcNode>();
        foreach (var node in gameObject.GetComponentsInChildren<FactoryPathNode>()) {
            nodes.Add(new CalcNode(node));
        }

        // branchesに両端にあるNodeのデータを入れる
        branches = new List<CalcBranch>();
        foreach (var nodeA in nodes) {
            // A neighbour listed on either node yields a branch. The Contains check uses the
            // order-free Equals, so it keeps only one branch when both nodes list each other.
            foreach (FactoryPathNode node in nodeA.pathNode.nodes) {
                var nodeB1 = node;
                var nodeB = nodes.Find(x => x.pathNode == nodeB1);
                var branch = new CalcBranch(nodeA, nodeB);
                if (!branches.Contains(branch)) {
                    branches.Add(branch);
                }
            }
            nodeA.Reset();
        }
    }

    /// <summary>
    ///  現在地
    /// </summary>
    public Vector2 currentPosition { get; private set; }
	
    /// <summary>
    ///  画像を左に動かしているか？
    /// </summary>
	public bool isLeftMove { get; private set; }
	
	public FactoryPathNode currentFactoryPath {
		get { return currentNode == null ? null : currentNode.pathNode; }
	}
	
	public void SetCurrentNode(FactoryPathNode currentPathNode)
	{
		CalcNode node = nodes.Find(x => x.pathNode == currentPathNode);
		
		currentNode = node;
		currentPosition = node.position;
		isLeftMove = false;
	}
	
    /// <summary>
    ///  引数で受けとったノードを終点とした場合のルートを探索する
    /// </summary>
    /// <param name="endPathNode">終点ノード</param>
	public void FindRoot(FactoryPathNode endPathNode)
	{
		if (currentNode == null) {
			return;
		}
		
		// 前回の計算データの影響を受けないよう初期化して回る
		foreach (var node in nodes) {
			node.Reset();
		}
		
        CalcNode endNode = nodes.Find(x => x.pathNode == endPathNode);
        endNode.status = CalcNode.NodeStatus.Completed;
        endNode.calcDistance = 0;

        // Example: end E with branches A–E 2, A–B 3 and B–E 10. E is settled at 0, which gives A 2
        // and B 10. A is settled next and lowers B to 5 via A. B is then settled and the loop
        // ends, leaving the chain B→A→E.
        for (var node = endNode; node != null; node = FindMinNode()) {
		    UpdateNodeProp(node);
        }
	}
	
	/// <summary>
	/// ノードのプロパティを更新する
	/// </summary>
	/// <param name="sourceNode">対象とするノード</param>
	private void UpdateNodeProp(CalcNode sourceNode)
	{
        foreach (var branch in branches) {
			CalcNode node = null;
			if (branch.nodeA.Equals(sourceNode)) {
				node = branch.nodeB;
			} else if (branch.nodeB.Equals(sourceNode)) {
				// 入れ替わった
				node = branch.nodeA;
			}
			if (node == null) {
				continue;
			}

			if (node.status == CalcNode.NodeStatus.Completed) {
				continue;
			}

			var distance = sourceNode.calcDistance + branch.distance;
			// Only a strictly shorter total replaces the stored distance, so on a tie the first
			// source found is kept.
			if (node.calcDistance <= distance) {
				continue;
			}

			node.calcDistance = distance;
			node.source = sourceNode;
			node.status = CalcNode.NodeStatus.Temporary;
		}
	}

	private CalcNode FindMinNode()
	{
		var min = float.MaxValue;
		CalcNode retNode = null;
		foreach (CalcNode node in nodes) {
			if (node.status == CalcNode.NodeStatus.Completed) {
				continue;
			}
			// min starts at float.MaxValue, so nodes still at MaxValue (never reached) are
			// skipped. Once every reachable node is settled this returns null and FindRoot stops.
			if (node.calcDistance >= min) {
				continue;
			}
			min = node.calcDistance;
			retNode = node;
		}
		if (retNode == null) {
			return null;
		}
		retNode.status = CalcNode.NodeStatus.Completed;
		return retNode;
	}
	
    /// <summary>
    ///  現在地(currentPosition)をspeed分進ませ、終点に到達したかを返す
    /// </summary>
    public bool Move(float speed)
    {
		// source comes from the last FindRoot. A null source means the current node is the end or
		// was never reached, and movement reports arrival.
		var destNode = currentNode.source;
        if (destNode == null) {
            return true;
        }

        var destVec = destNode.position - currentPosition;
        var destMag = destVec.magnitude;
        // If the step overshoots the next node, the position snaps to that node and the leftover
        // distance is spent on the following branch. For example, speed 5 with 3 to go continues
        // with 2. A step exactly equal to the gap lands on the node here and switches to it on the
        // next call.
        if (destMag < speed) {
            currentNode = destNode;
			currentPosition = destNode.position;
            return Move(speed - destMag);
        }

        
        currentPosition = currentPosition + destVec.normalized * speed;
		// Facing is updated only on partial steps, so after arrival it keeps the last direction.
		isLeftMove = destVec.x < 0;
        
        return false;
    }
}
