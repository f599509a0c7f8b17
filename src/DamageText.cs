using UnityEngine;
using TMPro;

/// <summary>
/// Number over a fighter that shows the damage of one blow, a crit marked with "!", and then
/// removes itself; expects a TMP_Text on the same GameObject.
/// </summary>
public class DamageText : MonoBehaviour
{
    private TMP_Text damageText;

    private void Awake()
    {
        damageText = GetComponent<TMP_Text>();
    }

    public void SetTextDamage(int damage, bool crit)
    {
        damageText.text = crit ? damage.ToString() + "!" : damage.ToString();
        Destroy(gameObject, 1f);
    }
}
