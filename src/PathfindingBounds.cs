/*
 * A region of a PF_Graph: the nodes it holds, to which PF_Graph limits closest-node lookups and
 * random destinations.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathfindingBounds : MonoBehaviour
{
    public List<PF_Node> nodes = new List<PF_Node>();
}
