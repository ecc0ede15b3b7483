/*
 * Switches between an on object and an off object. A click flips the state unless type is
 * Semi_Auto, in which case only code sets isOn.
 */
using UnityEngine;

public class GUIToggleSingle : MonoBehaviour
{
    public GameObject goON;
    public bool m_IsOn = true;
    public GameObject goOFF;

    public enum E_TYPE
    {
        Auto,
        Semi_Auto,

        Total
    }

    public E_TYPE type;

    public bool isOn
    {
        get
        {
            return m_IsOn;
        }
        set
        {
            m_IsOn = value;

            if (m_IsOn)
            {
                goON.SetActive(true);
                goOFF.SetActive(false);
            }
            else
            {
                goON.SetActive(false);
                goOFF.SetActive(true);
            }

        }
    }

    private void Awake()
    {
        // Applies the inspector value of m_IsOn to both objects at start.
        isOn = m_IsOn;
    }

    public void OnClick()
    {
        if (type == E_TYPE.Semi_Auto)
        {
            return;
        }
        isOn = !m_IsOn;
    }
}
