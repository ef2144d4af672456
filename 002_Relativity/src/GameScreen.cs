/*
 * Base for game screens: every hook is an empty virtual default, and Update returns false unless a
 * subclass overrides it.
 */
using UnityEngine;

public abstract class GameScreen : Messenger
{
    public GameScreen()	{ }
        public virtual void		Init()	{	}
        public virtual void		LoadRelativityContent()	{ }
        public virtual void     OnDeactivate()  { }
        public virtual void     OnActivate()    { }

        public virtual void		OnGUI()	{ }
        public virtual bool		Update(float gameTime)		{ return false; }
        public virtual void		FixedUpdate()	{ }
}
