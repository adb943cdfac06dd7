/*
 * Fills a RectTransform with a jittered grid of cloud sprites that share one material, and fades
 * them out together. Init places the clouds, and Disappear fades that shared material's alpha to
 * zero over disappearTime. It then destroys the material and the whole container.
 */
using UnityEngine;
using System.Collections;

public class CloudContainer : MonoBehaviour
{
    public GameObject cloud;
    public float disappearTime = 10f;

    /// <summary>
    /// One material instance shared by every cloud, so changing its colour alpha fades them all at
    /// once.
    /// </summary>
    private Material generalMaterial;
    /// <summary>
    /// Set while the fade runs, so a second Disappear call starts no second coroutine.
    /// </summary>
    private bool dissapearing;

    private int cloudsPerSide = 7;

    public void Disappear()
    {
        if (!dissapearing)
            StartCoroutine(DissapearCoroutine());

    }
    IEnumerator DissapearCoroutine()
    {
        dissapearing = true;

        yield return null;

        Color tempColor = generalMaterial.color;

        float time = disappearTime;
        // The fade rate is alpha per second, so alpha reaches about zero after disappearTime
        // seconds; for example, alpha 1 over 10 seconds loses 0.1 per second.
        float step = tempColor.a / time;

        while (time > 0)
        {
            time -= Time.smoothDeltaTime;

            tempColor.a -= step * Time.smoothDeltaTime;
            generalMaterial.color = tempColor;

            yield return null;
        }

        // Destroying the container also removes the child clouds; the material is destroyed on its
        // own because it was instanced from a renderer.
        Destroy(generalMaterial);
        Destroy(gameObject);
        dissapearing = false;
    }

    public void Init()
    {
        // The spacing jitter is 100 units and the smallest cloud scale is 0.5.
        CreateClouds(100f, 0.5f);
    }


    private void CreateClouds(float stepRange, float scaleBottomBorder)
    {

        RectTransform trans = transform as RectTransform;

        float width = trans.GetWidth();
        float height = trans.GetHeight();

        // Nominal spacing lets about cloudsPerSide clouds span the average side. For example, width
        // 1000 and height 400 give ceil(1400 / 14) = 100.
        float delta = Mathf.CeilToInt((width + height) / (2 * cloudsPerSide));
        // A spacing of stepRange or less could roll a step of zero or below, so the random part
        // is kept under it.
        if (delta <= stepRange)
            stepRange = delta / 2;

        float step = delta + UnityEngine.Random.Range(-stepRange, stepRange);

        // The x step is whatever the inner loop last rolled, while y gets a fresh roll for each
        // cloud, so columns and rows are both uneven.
        for (float x = 1; x < width; x += step)
        {
            step = delta + UnityEngine.Random.Range(-stepRange, stepRange);

            for (float y = 1; y < height; y += step)
            {
                // Depth grows with x and twice with y; for example, x 100 and y 200 give z 50.
                CreateCloud(new Vector3(x, y, (x + 2 * y) / 10f), scaleBottomBorder);

                step = delta + UnityEngine.Random.Range(-stepRange, stepRange);
            }
        }
    }

    private void CreateCloud(Vector3 position, float bottomScale)
    {
        GameObject tempCloud = Instantiate(cloud);

        float scale = UnityEngine.Random.Range(bottomScale, 1f);
        float alpha = UnityEngine.Random.Range(1f, 1f);

        Vector3 newScale = new Vector3(scale, scale, 1f);

        SpriteRenderer renderer = tempCloud.GetComponent<SpriteRenderer>();

        // Reading renderer.material on the first cloud makes an instance; every later cloud reuses
        // it through sharedMaterial.
        if (generalMaterial == null)
            generalMaterial = renderer.material;

        renderer.sharedMaterial = generalMaterial;
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;

        tempCloud.transform.position = position;
        tempCloud.transform.localScale = newScale;

        // With worldPositionStays false, the position set above becomes local to the container.
        tempCloud.transform.SetParent(gameObject.transform, false);
    }
}
