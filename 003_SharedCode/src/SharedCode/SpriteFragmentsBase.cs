/*
 * Keeps a fixed pool of fragment sprites of type T that break off a destroyed sprite. The
 * constructor sizes and builds the pool, and LoadContent gives each fragment its model, either
 * directly or through a shared InstanceRenderer. SpawnFragments activates a random number of
 * Available fragments at the owner's place. Update and Draw2DContent pass every frame to all
 * fragments, active or not.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace SharedCode
{
	public class SpriteFragmentsBase<T> where T : SpriteBase, ISpriteBase, new()
	{
		public MinMax m_numFragments;
		public SpriteSettings m_SpriteSettings;
		public SpriteBase[] m_sprites;
		public Texture2D m_modelTexure;
		public Model m_model;
		public InstanceRenderer m_InstanceRenderer = null;
		
		public SpriteFragmentsBase (int numOwners, MinMax numFragments, bool useInstanceRendering, SpriteSettings spriteSettings)
		{
			try
			{
				if(useInstanceRendering)
				{
					m_InstanceRenderer = new InstanceRenderer();
				}
				m_numFragments = numFragments;
				m_SpriteSettings = spriteSettings;
				// The count per owner is drawn once and Random.Next excludes maxValue, so MinMax
				// 3..6 gives 3 to 5, and with 4 owners a pool of 12 to 20.
				int maxFragments = Shared.mRandom.Next(m_numFragments.minValue,m_numFragments.maxValue);
				m_sprites = new SpriteBase[maxFragments * numOwners];
				for(int i=0;i<m_sprites.Length;i++)
				{
					m_sprites[i] = (SpriteBase)GetNew();
					m_sprites[i].ConstructorHelper(m_SpriteSettings);
				}
			}
			catch(Exception ex)
			{
				Error.Write_Ex(ex);
			}			
		}

		public void LoadContent()
		{
			// Without instancing, the model is loaded here and passed to each sprite; with
			// instancing, the renderer loads it through the shared LoadedModels cache and the
			// sprites get null.
			if(m_InstanceRenderer == null)
			{
				if(m_SpriteSettings.m_ModelPath != "")
				{
					m_model = Shared.Content.Load<Model>(m_SpriteSettings.m_ModelPath);
				}
				for(int i=0;i<m_sprites.Length;i++)
				{
					m_sprites[i].LoadContent(m_model);
				}
			}else
			{
				m_InstanceRenderer.LoadContent(m_SpriteSettings.m_ModelPath);
				for(int i=0;i<m_sprites.Length;i++)
				{
					m_sprites[i].LoadContent(null);
				}
			}
		}
		
		public void Draw2DContent()
		{
			for(int i=0;i<m_sprites.Length;i++)
			{
				m_sprites[i].Draw2DContent();
			}
		}
		
		public void Update(TimeSpan elapsedTime)
		{
			for(int i=0;i<m_sprites.Length;i++)
			{
				m_sprites[i].Update(elapsedTime);
			}
		}
		
		public void SpawnFragments(SpriteBase owner)
		{
			try
			{
				// A fresh count is drawn for this spawn; when fewer fragments are Available than
				// that, only those are used.
				int maxFragments = Shared.mRandom.Next(m_numFragments.minValue,m_numFragments.maxValue);
				for(int i=0;i<m_sprites.Length;i++)
				{
					if(m_sprites[i].m_SpriteState == SpriteState.Available && maxFragments > 0)
					{
						float scaleValue = Shared.RandomF(owner.m_scale.X * 0.15f,owner.m_scale.X * 0.65f);
						m_sprites[i].m_position_cartesian = owner.m_position_cartesian;
						m_sprites[i].m_scale = new Vector3(scaleValue);
						if(m_InstanceRenderer == null)
						{
							m_sprites[i].SetCollisionDimensions(m_model);
						}
						// Damage grows with the owner's size: damage 10 at scale (1,1,1), whose
						// length is about 1.73, gives 17.
						m_sprites[i].m_damage = (int)(owner.m_damage * owner.m_scale.Length());
						m_sprites[i].m_velocity_cartesian = new Vector3(Shared.RandomF(-m_sprites[i].m_SpriteSettings.m_velocityValue,m_sprites[i].m_SpriteSettings.m_velocityValue),Shared.RandomF(-m_sprites[i].m_SpriteSettings.m_velocityValue,m_sprites[i].m_SpriteSettings.m_velocityValue),0);
						m_sprites[i].m_rotationSpeed = new Vector3(Shared.RandomF(-0.1f,0.1f),Shared.RandomF(-0.1f,0.1f),0);
						m_sprites[i].m_activateTimer.Start(Shared.mGameTime.TotalGameTime,5);
						maxFragments--;
					}
				}
			}
			catch(Exception ex)
			{
				Error.Write_Ex(ex);
			}
		}
		
		static T GetNew()
		{
			 return new T();
		}
		
	}
}
