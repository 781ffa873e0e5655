/*
 * Stores the latest awakened instance in a static field so other code can call Die, which passes
 * true to Group on the CanvasGroup fetched in Start.
 */
using DG.Tweening;
using UnityEngine;

using TMPro;

public class DeathEffectManager : MonoBehaviour
{
    public static DeathEffectManager Instance;
    public TextMeshProUGUI text;
    
    private CanvasGroup group;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        group = GetComponent<CanvasGroup>();
    }
    
    public void Die()
    {
        group.Group(true);
    }

}
