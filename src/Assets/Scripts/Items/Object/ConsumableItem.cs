/*
 * Shows one frame of a sprite sheet by copying imageFrame's tiling and offset onto the renderer's
 * own material at start.
 */
using UnityEngine;

public class ConsumableItem : MonoBehaviour {
    public PickupType type;
    public float pickUpValue;

    public Renderer image;
    public SpriteFrame imageFrame;

    // Use this for initialization
    void Start() {
        this.image.material.mainTextureScale = this.imageFrame.tiling;
        this.image.material.mainTextureOffset = this.imageFrame.offset;
    }
}
