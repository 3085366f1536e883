/*
 * Keeps one camera manager alive across scene loads and letterboxes the game to 16:9. The first
 * instance registers itself in self and runs UpdateResolution once in Awake, and any later
 * instance removes itself. UpdateResolution squeezes every camera except CAMERA_UI and
 * CAMERA_POPUP into the centered 16:9 area. It then fills the leftover side strips, or top and
 * bottom strips, with two copies of m_objBackScissor.
 */
using UnityEngine;

public class CameraMgr : MonoBehaviour
{
    public static CameraMgr self = null;

    public GameObject m_objBackScissor;

    void Awake()
    {
        // A manager is already registered, so this copy is a duplicate and both the component and
        // its object are destroyed.
        if (self)
        {
            Destroy(this);
            Destroy(gameObject);
        }
        else
        {
            self = this;
            DontDestroyOnLoad(gameObject);
            UpdateResolution();
        }
    }

    void UpdateResolution()
    {
        // The camera list is read before the scissor copies are made, so their cameras are not
        // rescaled by the loops below.
        Camera[] cams = Camera.allCameras;

        float fTargetWidth = 16;
        float fTargetHeight = 9;
        float fTargetRatio = fTargetWidth / fTargetHeight;
        float fNowWidth = Screen.width;
        float fNowHeight = Screen.height;
        float fNowRatio = fNowWidth / fNowHeight;
        float fScale = 0;

        // When the screen ratio already equals 16:9, neither branch runs and no camera changes.
        if (fTargetRatio < fNowRatio)
        {
            // fScale is the fraction of screen width taken by each side bar: for 2400x1080, (150 -
            // 120) * 0.5 / 150 = 0.1, so each camera maps into the middle 80% through x = 0.1 + x
            // * 0.8 and width * 0.8.
            fScale = (fNowWidth / fTargetWidth - fNowHeight / fTargetHeight) * 0.5f;
            fScale /= fNowWidth / fTargetWidth;

            foreach (Camera cam in cams)
            {
                if (cam.name != "CAMERA_UI" && cam.name != "CAMERA_POPUP")
                {
                    Rect rt = new Rect(Screen.width * fScale / Screen.width + cam.rect.x * (1 - 2 * fScale), cam.rect.y,
                                       cam.rect.width * (1 - 2 * fScale), cam.rect.height);
                    cam.rect = rt;
                }
            }

            GameObject objBackScissorLeft = Instantiate(m_objBackScissor);
            objBackScissorLeft.GetComponent<Camera>().rect = new Rect(0, 0, Screen.width * fScale / Screen.width, 1f);

            GameObject objBackScissorRight = Instantiate(m_objBackScissor);
            objBackScissorRight.GetComponent<Camera>().rect = new Rect((Screen.width - Screen.width * fScale) / Screen.width, 0, Screen.width * fScale / Screen.width, 1f);

        }
        else if (fTargetRatio > fNowRatio)
        {
            // This is the same calculation in height, for screens narrower than 16:9: 1920x1200
            // gives (133.3 - 120) * 0.5 / 133.3 = 0.05, so each bar takes 5% of the height.
            fScale = (fNowHeight / fTargetHeight - fNowWidth / fTargetWidth) * 0.5f;
            fScale /= fNowHeight / fTargetHeight;

            foreach (Camera cam in cams)
            {
                if (cam.name != "CAMERA_UI" && cam.name != "CAMERA_POPUP")
                {
                    Rect rt = new Rect(cam.rect.x, Screen.height * fScale / Screen.height + cam.rect.y * (1 - 2 * fScale),
                                       cam.rect.width, cam.rect.height * (1 - 2 * fScale));
                    cam.rect = rt;
                }
            }

            GameObject objBackScissorBottom = Instantiate(m_objBackScissor);
            objBackScissorBottom.GetComponent<Camera>().rect = new Rect(0, 0, 1f, Screen.height * fScale / Screen.height);


            GameObject objBackScissorUpper = Instantiate(m_objBackScissor);
            objBackScissorUpper.GetComponent<Camera>().rect = new Rect(0, (Screen.height - Screen.height * fScale) / Screen.height, 1f, Screen.height * fScale / Screen.height);
        }
    }
}
