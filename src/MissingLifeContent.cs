using UnityEngine;

/// <summary>
/// Content of the missing-lives dialog: the lives to refill and their price in diamonds.
/// </summary>
public class MissingLifeContent : MonoBehaviour
{
    public ResourceView lifeView;
    public ResourceView priceView;

    public void Init(Resource missingLife, Resource price)
    {
        lifeView.SetData(missingLife);
        priceView.SetData(price);
    }
}
