using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Models loaded once and shared by every manager that asks for them
    /// </summary>
    public static class LoadedModels
    {
        static Dictionary<string, Model> mModels = new Dictionary<string, Model>();

        public static Model Load(ContentManager content, string modelPath)
        {
            Model model;
            if (!mModels.TryGetValue(modelPath, out model))
            {
                model = content.Load<Model>(modelPath);
                mModels.Add(modelPath, model);
            }
            return model;
        }
    }

    /// <summary>
    /// Holds the one model that many instances of a sprite are drawn with
    /// </summary>
    public class InstanceRenderer
    {
        public Model InstancedModel { get; private set; }

        public void LoadContent(string modelPath)
        {
            try
            {
                InstancedModel = LoadedModels.Load(Shared.Content, modelPath);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
