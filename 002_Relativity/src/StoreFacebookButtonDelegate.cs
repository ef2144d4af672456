/*
 * A UI control handler whose Update does nothing and always returns false.
 */
using Priralin;
using UnityEngine;

public class StoreFacebookButtonDelegate : Priralin.UIControlHandler
{
    public override bool Update()
    {
        return false;
    }
}
