/*
 * Pressing F12 saves a PNG to the desktop at SizeFactor times the screen resolution, named from
 * FileName plus either a tick timestamp or a counter.
 */
using UnityEngine;

public class ScreenCapture : MonoBehaviour {

    public enum Types
    {
        Incrementing,
        Timestamp
    }
    public Types FileSuffixType = Types.Timestamp;

    private int counter = 1;
    public string FileName = "Screenshot";
    public int SizeFactor = 4;

	public ScreenCapture() {}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {

			Application.CaptureScreenshot(string.Format(
                "{0}/{1}_{2}.png",
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
                FileName,
				(FileSuffixType == Types.Timestamp ? System.DateTime.Now.Ticks : counter)),
                SizeFactor);

            if (FileSuffixType == Types.Incrementing)
            {
                // Only the incrementing mode advances the counter, giving Screenshot_1.png, then
                // Screenshot_2.png.
                counter++;
            }
        }
    }
}
