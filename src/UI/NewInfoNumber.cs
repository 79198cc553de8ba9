using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    /// <summary>
    /// Badge with the number of new things not seen yet; hidden at zero.
    /// </summary>
    public class NewInfoNumber : MonoBehaviour
    {
        public Text numberText;

        public void SetNumber(int number)
        {
            numberText.text = number.ToString();
            gameObject.SetActive(number > 0);
        }
    }
}
