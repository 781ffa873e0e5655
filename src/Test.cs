/*
 * Initializes the drop table both on inspector edits and at runtime wake.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public DropTable<int> drops;

    void OnValidate()
    {
        drops.Init();
    }

    void Awake()
    {
        drops.Init();
    }
}
