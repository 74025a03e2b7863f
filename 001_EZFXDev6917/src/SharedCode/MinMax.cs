/*
 * Plain value types that pair a lower bound with an upper bound, for ints, floats, XNA colors,
 * three-axis and four-component floats, plus a lifetime-tagged float range and an integer triple.
 * Each constructor only stores what it is given, so nothing checks that a min is at most its max.
 * Single-value constructors set both ends equal, collapsing the range to one value.
 */
using System;

namespace EZFX.SharedCode
{
    [Serializable]
    public struct MinMax
    {
        public int minValue;
        public int maxValue;
        /// <summary>
        /// Sets both bounds to one value; MinMax(3) gives minValue 3 and maxValue 3.
        /// </summary>
        public MinMax(int both)
        {
            this.minValue = both;
            this.maxValue = both;
        }

        public MinMax(int min, int max)
        {
            this.minValue = min;
            this.maxValue = max;
        }

        /// <summary>
        /// Builds a new 1..1 pair on every get.
        /// </summary>
        public static MinMax One{
            get  {
        		return new MinMax(1,1);
        	}}
    }
       
    [Serializable]
    public struct MinMaxF
    {
        public float minValue;
        public float maxValue;
        public MinMaxF(float both)
        {
            this.minValue = both;
            this.maxValue = both;
        }

        public MinMaxF(float min, float max)
        {
            this.minValue = min;
            this.maxValue = max;
        }

        public static MinMaxF One
        {
            get { return new MinMaxF(1f); }
        }
        public static MinMaxF Zero
        {
            get { return new MinMaxF(0f); }
        }
    }

    public struct MinMaxColor
    {
        public Microsoft.Xna.Framework.Color minValue;
        public Microsoft.Xna.Framework.Color maxValue;
        public MinMaxColor(Microsoft.Xna.Framework.Color both)
        {
            this.minValue = both;
            this.maxValue = both;
        }

        public MinMaxColor(Microsoft.Xna.Framework.Color min, Microsoft.Xna.Framework.Color max)
        {
            this.minValue = min;
            this.maxValue = max;
        }
    }

    [Serializable]
    public struct MinMaxF3
    {

        public float minValueX;
        public float maxValueX;
        
        public float minValueY;
        public float maxValueY;
        
        public float minValueZ;
        public float maxValueZ;
          
		
        public MinMaxF3(float value)
        {
			this.minValueX = value;
			this.maxValueX = value;
			
			this.minValueY = value;
			this.maxValueY = value;
			
			this.minValueZ = value;
			this.maxValueZ = value;
        }
        /// <summary>
        /// Copies each axis pair from its MinMaxF into the flat per-axis fields.
        /// </summary>
        public MinMaxF3(MinMaxF X,MinMaxF Y,MinMaxF Z)
        {
			this.minValueX = X.minValue;
			this.maxValueX = X.maxValue;
			
			this.minValueY = Y.minValue;
			this.maxValueY = Y.maxValue;
			
			this.minValueZ = Z.minValue;
			this.maxValueZ = Z.maxValue;
        }

        public MinMaxF3(float minX, float maxX,float minY, float maxY, float minZ, float maxZ)
        {
			this.minValueX = minX;
			this.maxValueX = maxX;
			
			this.minValueY = minY;
			this.maxValueY = maxY;
			
			this.minValueZ = minZ;
			this.maxValueZ = maxZ;
        }

        /// <summary>
        /// Returns a fresh MinMaxF built from the flat fields, so changing the result leaves this
        /// struct unchanged.
        /// </summary>
        public MinMaxF X
        {
        	get{
        		return new MinMaxF(minValueX,maxValueX);
        	}
        }
        public MinMaxF Y
        {
        	get{
        		return new MinMaxF(minValueY,maxValueY);
        	}
        }
        public MinMaxF Z
        {
        	get{
        		return new MinMaxF(minValueZ,maxValueZ);
        	}
        }

        public static MinMaxF3 One
        {
            get { return new MinMaxF3(1f); }
        }

        public static MinMaxF3 Zero 
        {
            get { return new MinMaxF3(0f); }
        }
    }	
    	
    [Serializable]
    public  struct MinMaxF4
    {
       	
       	/// <summary>
       	/// Arrays are shared by reference when the struct is copied, so writing minValue[0] through
       	/// a copy changes the original too. default(MinMaxF4) leaves both arrays null; only the
       	/// constructors allocate them.
       	/// </summary>
       	public float[] minValue;
        public float[] maxValue;
               
		
        public MinMaxF4(float value){
			this.minValue = new float[]{value,value,value,value};
			this.maxValue = new float[]{value,value,value,value};
        }

        /// <summary>
        /// Arguments alternate min and max per axis, but storage splits them by bound.
        /// MinMaxF4(0,1,2,3,4,5,6,7) gives minValue {0,2,4,6} and maxValue {1,3,5,7}.
        /// </summary>
        public MinMaxF4(float minX, float maxX,float minY, float maxY, float minZ, float maxZ, float minW, float maxW){
			this.minValue = new float[]{minX,minY,minZ,minW};
			this.maxValue = new float[]{maxX,maxY,maxZ,maxW};
        }
        
        /// <summary>
        /// One and Zero allocate two new arrays on each call.
        /// </summary>
        public static MinMaxF4 One{
            get { return new MinMaxF4(1f); }
        }

        public static MinMaxF4 Zero {
            get { return new MinMaxF4(0f); }
        }
    }	
   
    [Serializable]
	public struct MinMaxLifeF
	{
		public float lifeTime;
	    public float minValue;
	    public float maxValue;

	    /// <summary>
	    /// Stores lifeTime beside the min/max pair.
	    /// </summary>
	    public MinMaxLifeF(float life, float min, float max)
	    {
	    	this.lifeTime = life;
	        this.minValue = min;
	        this.maxValue = max;
	    }
	}

    public struct Int3
    {
        public int X;
        public int Y;
        public int Z;
        /// <summary>
        /// Puts the same value in X, Y and Z.
        /// </summary>
        public Int3(int xyz)
        {
            this.X = xyz;
            this.Y = xyz;
            this.Z = xyz;
        }

        public Int3(int x, int y, int z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
    
}
