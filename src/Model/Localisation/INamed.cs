/*
 * Contract for objects exposing one readable and writable string, N.
 */
using UnityEngine;


namespace Model.Localisation
{
    public interface INamed
    {
        string N { get; set; }
    }
}
