/*
 * Wires four buttons to four clips at startup. Each click plays its clip once on the shared
 * AudioSource through PlayOneShot, so clips started by different clicks can overlap instead of
 * cutting each other off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPlayAudio : MonoBehaviour
{
    public AudioSource Source;

    public AudioClip Clip1;

    public AudioClip Clip2;

    public AudioClip Clip3;

    public AudioClip Clip4;


    public Button Button1;
    public Button Button2;
    public Button Button3;
    public Button Button4;

    void Start()
    {
        // Each lambda reads its Clip field when clicked, not when the listener is added.
        Button1.onClick.AddListener(
            () =>
            {
                this.Source.PlayOneShot(this.Clip1);
            });

        Button2.onClick.AddListener(
            () =>
            {
                this.Source.PlayOneShot(this.Clip2);
            });

        Button3.onClick.AddListener(
            () =>
            {
                this.Source.PlayOneShot(this.Clip3);
            });

        Button4.onClick.AddListener(
            () =>
            {
                this.Source.PlayOneShot(this.Clip4);
            });
    }
}
