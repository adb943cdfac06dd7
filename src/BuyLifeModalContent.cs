using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts of the buy-lives confirmation, which UIManager fills.
/// </summary>
public class BuyLifeModalContent : MonoBehaviour
{
    public Text firstPartText;
    public Text lifeCountText;
    public Text secondPartText;
    public Text diamondCountText;
}
