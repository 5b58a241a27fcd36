/*
 * Lets the player spend wood on barriers: holding Space with enough wood shows a half-transparent
 * preview spawnDistance ahead along the object's up axis, and releasing Space takes a barrier from
 * BarrierPool at that same pose and deducts woodRequired. AddWood and each placement refresh the
 * wood counter label.
 */
using UnityEngine;
using TMPro;

public class BarrierBuilder : MonoBehaviour
{
    public float spawnDistance = 1f;
    public int woodRequired = 10;

    [Header("Preview Settings")]
    public Sprite previewSprite;

    [Header("Wood Settings")]
    public int woodCount = 0;

    [Header("UI Settings")]
    public TMP_Text woodCounterText;

    private GameObject previewObj;

    void Start()
    {
        UpdateWoodUI();
    }

    void Update()
    {
        // On the frame Space is released GetKey is already false, so the preview is destroyed here
        // before PlaceBarrier runs below.
        if (Input.GetKey(KeyCode.Space) && woodCount >= woodRequired)
        {
            ShowPreview();
        }
        else if (previewObj != null)
        {
            Destroy(previewObj);
            previewObj = null;
        }

        if (Input.GetKeyUp(KeyCode.Space) && woodCount >= woodRequired)
        {
            PlaceBarrier();
        }
    }

    public void AddWood(int amount)
    {
        woodCount += amount;
        UpdateWoodUI();
    }

    void ShowPreview()
    {
        Vector3 spawnPos = transform.position + transform.up * spawnDistance;
        Quaternion spawnRot = transform.rotation;

        if (previewObj == null)
        {
            // The preview is built once and reused while Space stays held; later frames only move
            // and rotate it.
            previewObj = new GameObject("BarrierPreview");
            SpriteRenderer sr = previewObj.AddComponent<SpriteRenderer>();
            sr.sprite = previewSprite;
            sr.color = new Color(1f, 1f, 1f, 0.5f);
            sr.sortingOrder = 2500;
        }

        previewObj.transform.position = spawnPos;
        previewObj.transform.rotation = spawnRot;
    }

    void PlaceBarrier()
    {
        if (BarrierPool.Instance == null) return;

        Vector3 spawnPos = transform.position + transform.up * spawnDistance;
        Quaternion spawnRot = transform.rotation;

        GameObject barrier = BarrierPool.Instance.GetBarrier(spawnPos, spawnRot);

        if (previewObj != null)
        {
            Destroy(previewObj);
            previewObj = null;
        }

        // Wood is spent only after the pool check, so with no BarrierPool instance nothing is
        // deducted.
        woodCount -= woodRequired;
        UpdateWoodUI();
    }

    void UpdateWoodUI()
    {
        if (woodCounterText != null)
        {
            woodCounterText.text = woodCount.ToString();
        }
    }
}
