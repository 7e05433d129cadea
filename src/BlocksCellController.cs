/*
 * Controls the look of one block cell: it tints the main image, switches on a light overlay or a
 * hint marker, and runs a looping fade on the main and light images that can later be stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlocksCellController : MonoBehaviour
{
    public Image image;

    public Image lightImage;

    private Sequence mySequence;

    public Image hintedImage;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setColor(Color color)
    {
        this.image.color = color;
    }

    public void enableLight()
    {
        this.lightImage.enabled = true;
    }

    public void animFade(){
        mySequence = DOTween.Sequence();
        mySequence.Append(image.DOFade(0,1));
        // Inserting at time 0 runs both one-second fades together, and the infinite Yoyo loop
        // makes the cell pulse until stopAnim kills the sequence.
        mySequence.Insert(0,lightImage.DOFade(0,1));
        mySequence.SetLoops(-1,LoopType.Yoyo);
    }

    public void stopAnim(){
        if(mySequence != null){
            // Killing without completing leaves both images at whatever alpha the pulse had
            // reached.
            mySequence.Kill(false);
        }
        
    }

    public void showHintedImage()
    {
        hintedImage.enabled = true;
    }
}
