using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;



/// <summary>
/// Test screen for loading an image from a URL, fitting it to a panel and zooming it.
/// </summary>
public class session : MonoBehaviour {

    public Text text;
    public RawImage rawImage;
    public RawImage rawImage2;
    public InputField input;
    public Slider slider;

    public RectTransform panelImageParent;
    public RectTransform panelRawImage;
    public RectTransform panelImageParent2;
    public RectTransform panelRawImage2;

    public Vector3 sizeScaleModified = new Vector3(1,1,1);
    public Vector3 sizeScaleModified2 = new Vector3(1, 1, 1);

    // Use this for initialization
    void Start () {

        input.text = @"http://www.quizsite.example/img_questions/1006.jpg";
        // Encryption is switched on before writing so the stored login is saved encrypted. Flush
        // writes it out at once.
        PreviewLabs.PlayerPrefs.EnableEncryption(true);
        PreviewLabs.PlayerPrefs.SetString("login", "Sam");
        PreviewLabs.PlayerPrefs.Flush();

    }

    // Update is called once per frame
    void Update () {

    }

    IEnumerator testAnim()
    {
        AnimationHelper.Animate(Time.time, 1, t => {
            // reference the color by immediately grabbing its attached image component(s)
            var albedo = rawImage.color;
            // lerp arguments: initial alpha, final alpha, progress complete [0.0f, 1.0f]
            albedo.a = Mathf.Lerp(0, 1, t);
            rawImage.color = albedo;
        }, () => {
            print("Image affichée");
        });

        yield return new WaitForSeconds(0.3f);
    }

    public void testImage()
    {
        string imgUrl = input.text;

        StartCoroutine(getImage(imgUrl));

    }



    public void getlogin()
    {
        UnityEngine.Debug.Log( PreviewLabs.PlayerPrefs.GetString("login"));

        text.text = PreviewLabs.PlayerPrefs.GetString("login");
    }

    IEnumerator getImage(string imgUrl)
    {

        WWW www = new WWW(imgUrl);
        yield return www;

        //Récupération de la texture
        Texture2D texture = www.texture;
        // The parent size is read before the new texture is applied, so it is used as the fitting
        // bound.
        Vector2 pannelParent = panelImageParent.sizeDelta;

        rawImage.texture = texture;

        rawImage2.texture = texture;
        rawImage2.SetNativeSize();

        ajustImageSize_byScale(pannelParent, panelRawImage, texture);

        float duree = .5f;
        AnimationHelper.Animate(Time.time, duree, t => {
            // reference the color by immediately grabbing its attached image component(s)
            var albedo = panelRawImage.gameObject.GetComponent<RawImage>().color;
            // lerp arguments: initial alpha, final alpha, progress complete [0.0f, 1.0f]
            albedo.a = Mathf.Lerp(0, 1, t);
            panelRawImage.gameObject.GetComponent<RawImage>().color = albedo;
        }, () => {
            print("Image affichée");
        });
    }

    public void ajustsize()
    {
        rawImage.SetNativeSize();
    }

    public void zoom(Slider slider)
    {
        float newValue = slider.value;

        // Scaling starts from the fitted scale, so a slider value of 1 gives back the fitted view.
        rawImage2.transform.localScale = sizeScaleModified * newValue;
    }

    //the difference between ajustImageSize_byScale2 and the other one, is that the first one only ajust the image to the panel open, so if image is lower than panel parent, it will not be dezoom, instead ajust_size2 also ajust the image if it smallar than panel, to fit inside
    void ajustImageSize_byScale(Vector2 taillePanelInitial, RectTransform panel, Texture2D texture)
    {
        panel.localScale = new Vector3(1, 1, 1);

        if (texture.width > taillePanelInitial.x)
        {
            // Example: a 2000 px wide image in an 800 px panel gives a ratio of 0.4. Narrower
            // images keep a scale of 1.
            float ratio = taillePanelInitial.x / texture.width;
            panel.localScale = panel.localScale * ratio;
        }

        sizeScaleModified = panel.localScale;

        if (texture.height > taillePanelInitial.y)
        {
            float distanceY = texture.height - taillePanelInitial.y;
            Vector3 tempPos = panelRawImage.position;

            // Offsets the image from its parent panel by half the overflow, so a reload gives the
            // same place.
            tempPos.y = panelImageParent.position.y + (distanceY / 2);
            panelRawImage.position = tempPos;

        }
    }

    void ajustImageSize_byScale2(Vector2 taillePanelInitial, RectTransform panel, Texture2D texture)
    {
        panel.localScale = new Vector3(1, 1, 1);

        if ((texture.width < taillePanelInitial.x) && (texture.height < taillePanelInitial.y))
        {
            float distanceX = taillePanelInitial.x - texture.width;
            float distanceY = taillePanelInitial.y - texture.height;

            // Enlarges by the smaller ratio, so the image reaches that edge first and still fits.
            if (taillePanelInitial.x / texture.width < taillePanelInitial.y / texture.height)
            {
                float ratio = taillePanelInitial.x / texture.width;
                panel.localScale = panel.localScale * ratio;
            }
            else
            {
                float ratio = taillePanelInitial.y / texture.height;
                panel.localScale = panel.localScale * ratio;
            }
        }
        else
            if ((texture.width > taillePanelInitial.x) || (texture.height > taillePanelInitial.y))
        {
            float distanceX = texture.width - taillePanelInitial.x;
            float distanceY = texture.height - taillePanelInitial.y;

            // Shrinks by the smaller ratio, so the image fits on both axes. Example: a 1600x900
            // image in an 800x600 panel gives 800/1600 = 0.5.
            if (taillePanelInitial.x / texture.width < taillePanelInitial.y / texture.height)
            {
                float ratio = taillePanelInitial.x / texture.width;
                panel.localScale = panel.localScale * ratio;
            }
            else
            {
                float ratio = taillePanelInitial.y / texture.height;
                panel.localScale = panel.localScale * ratio;
            }
        }

        sizeScaleModified2 = panel.localScale;
    }



}
