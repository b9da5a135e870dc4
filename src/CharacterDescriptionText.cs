/*
 * Character attribute text whose localization keys begin with "PrestigeCharacterDesc.".
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CharacterDescriptionText : CharacterAttributeText
{
    protected override string attributeKeyStart()
    {
        return "PrestigeCharacterDesc.";
    }
}   
