/*
 * Base for menus; subclasses override OnOpen to refresh whenever they are shown.
 */
using UnityEngine;

public class VoidMenu : MonoBehaviour
{
    public virtual void OnOpen()
    {

    }
}
