/*
 * Drives a health bar. UpdateHP sets the main slider at once, tweens a second slider toward the
 * same value, tints that slider's image by damage type, and sets the bar's width from the maximum.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class HealthBarScript : MonoBehaviour
{
    public static HealthBarScript Instance;

    public Slider slider;
    
    [Header("Smooth")]
    public Slider smoothSlider;

    public Image sslImage;

    public List<ColorName> cnames;

    [System.Serializable]
    public class ColorName
    {
        public string name;
        public Color color = Color.white;
    }

    private RectTransform rect;

    private bool init;

    void Awake()
    {
        Instance = this;
    }

    void Init()
    {
        rect = GetComponent<RectTransform>();
        init = true;
    }

    public void UpdateHP(int hp, int max, DamageInfo info = null)
    {
        // Init runs lazily here rather than in Start, so an UpdateHP call that arrives early still
        // has the RectTransform.
        if (!init) Init();

        if (info == null) info = new DamageInfo();

        slider.maxValue = max;
        slider.value = hp;

        // Find returns null when no entry has the name, so cnames must hold Normal, Burn and
        // Freeze entries.
        var color = cnames.Find(x => x.name == "Normal").color;

        // Burn wins when both flags are set.
        if (info.burn) color = cnames.Find(x => x.name == "Burn").color;
        else if (info.freeze) color = cnames.Find(x => x.name == "Freeze").color;

        sslImage.color = color;

        smoothSlider.maxValue = max;
        smoothSlider.DOValue(hp, 0.7f);

        // Width follows max directly, e.g. max 120 makes the bar 120 units wide, and the height is
        // unchanged.
        rect.sizeDelta = new Vector2(max, rect.sizeDelta.y);
    }
}
