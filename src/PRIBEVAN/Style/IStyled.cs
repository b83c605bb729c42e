/*
 * Contract for objects told through OnStyleChanged that their style has changed.
 */
using UnityEngine;
using UnityEngine.UI;


namespace PRIBEVAN.Style
{
    public interface IStyled
    {
        void OnStyleChanged();
    }
}
