/*
 * Refers to a RelativityObject both directly and by its ObjIndex, with index 0 meaning no object;
 * FixLink rebuilds the direct reference from the index through game.The.FindObject, and the As
 * methods return the object cast to one subtype or null.
 */
using System;
using UnityEngine;

public class ObjectLink
{
    private RelativityObject theObject;
    private int index;

    public ObjectLink( RelativityObject obj )
    {
        theObject = obj;
        if( obj == null )
            index = 0;
        else
            index = obj.ObjIndex;
    }

    public ObjectLink() : this( null ) {}

    public RelativityObject Object
    {
    	get { return theObject; }
    }

    public int Index
    {
        get { return index; }
        // Setting the index does not change Object; the two only agree again after FixLink.
        set { index = value; }
    }

    public Planet AsPlanet()
    {
        if( theObject == null )
            return null;

        // Checking Type before the cast makes a mismatch return null instead of throwing
        // InvalidCastException.
        if( theObject.Type != RelativityObject.ObjectType_Planet )
            return null;

        return (Planet)theObject;
    }

    public Wormhole AsWormhole()
    {
        if( theObject == null )
            return null;

        if( theObject.Type != RelativityObject.ObjectType_Wormhole ) 
            return null;

        return (Wormhole)theObject;
    }

    public Debris AsDebris()
    {
        if( theObject == null )
            return null;

        if( theObject.Type != RelativityObject.ObjectType_Debris )
            return null;

        return (Debris)theObject;
    }

    public Ship AsShip()
    {
        if( theObject == null || theObject.Type != RelativityObject.ObjectType_Ship )
            return null;

        return (Ship)theObject;
    }

    public Star AsStar()
    {
        if( theObject == null || theObject.Type != RelativityObject.ObjectType_Star )
            return null;

        return (Star)theObject;
    }
    public void FixLink()
    {
	    // Index 0 stands for no object, matching what the constructor stores for a null argument.
	    if( index == 0 )
	        theObject = null;
		else
		    theObject = game.The.FindObject( index );
    }
  }
