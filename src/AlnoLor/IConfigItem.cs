/*
 * Requires each config item to report its integer ID through a method.
 */
using UnityEngine;

namespace AlnoLor
{
    public interface IConfigItem
    {
        int ID();
    }
}
