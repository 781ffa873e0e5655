// Stand-in for Cinemachine's virtual camera and A* Pathfinding's AstarPath and GridGraph. The
// camera follows its Follow target every frame and is moved where it is forced, keeping its own z;
// a scan lays out the grid graph's node positions.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;

        public void ForceCameraPosition(Vector3 pos, Quaternion rot) => transform.position = new Vector3(pos.x, pos.y, transform.position.z);

        void LateUpdate()
        {
            if (Follow != null) ForceCameraPosition(Follow.position, Quaternion.identity);
        }
    }
}

namespace Pathfinding
{
    public class NavGraph
    {
        public virtual void Scan() { }
    }

    public class GridGraph : NavGraph
    {
        public int width, depth;
        public float nodeSize = 1;
        public Vector3 center;
        public Vector3[] nodes = new Vector3[0];

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        public override void Scan()
        {
            nodes = new Vector3[width * depth];
            for (int z = 0; z < depth; z++)
                for (int x = 0; x < width; x++)
                    nodes[z * width + x] = center + new Vector3((x - (width - 1) * 0.5f) * nodeSize, (z - (depth - 1) * 0.5f) * nodeSize, 0);
        }
    }
}

public class AstarPath : MonoBehaviour
{
    public Pathfinding.NavGraph[] graphs = new Pathfinding.NavGraph[0];

    public void ScanAsync()
    {
        foreach (var g in graphs) g.Scan();
    }
}
