/*
 * Marks a waypoint in the scene and lists its neighbours. In the editor it draws a red cube at the
 * node and yellow lines to each assigned neighbour, skipping empty slots.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 工房移動経路のノード
/// </summary>
[AddComponentMenu("Scripts/Global/FactoryPathNode")]
public class FactoryPathNode : MonoBehaviour
{
    /// <summary>
    /// 隣接ノード
    /// </summary>
    [Header("---隣接ノード")]
    public List<FactoryPathNode> nodes = new List<FactoryPathNode>();

    /// <summary>
    /// ギズモ描画
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position, transform.lossyScale * 10f);

        Gizmos.color = Color.yellow;
        foreach (var node in nodes) {
            if (node != null) {
                Gizmos.DrawLine(transform.position, node.transform.position);
            }
        }
    }
}
