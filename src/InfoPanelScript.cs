/*
 * Shows an item's name and description in a panel that is shown or hidden through Group on its
 * CanvasGroup and moved by SetPos; both components are null until Start runs.
 */
using UnityEngine;

using TMPro;

public class InfoPanelScript : MonoBehaviour
{
    private CanvasGroup group;

    private RectTransform rect;

    public TextMeshProUGUI title, desc;

    void Start()
    {
        group = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
    }

    public void UpdateItem(ItemObj item)
    {
        title.text = item.name;
        desc.text = item.description;
    }

    public void Show(bool a)
    {
        group.Group(a);
    }

    public void SetPos(Vector2 pos)
    {
        rect.position = pos;
    }
}
