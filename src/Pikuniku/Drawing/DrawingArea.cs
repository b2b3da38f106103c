using UnityEngine;
using UnityEngine.Rendering;

using Pikuniku.Persistence;

namespace Pikuniku.Drawing
{
    public class DrawingArea : MonoBehaviour
    {
    
        public bool isForest;
        // ---------- 

        [Header("Texture")]
        [ReadOnly]
        public RenderTexture Texture;
        public Texture EmptyTexture;

        [Space]
        public Material Material;


        [Header("Brushes")]
        public Texture2D[] Brushes;
        public int BrushIndex = 0;
        public Material BrushMaterial;

        // ---------- 
        public ActionModule actionModule;
        public int SelectedColor;
        public bool hasBeenOpenedOnce;
        public Vector2 PixelSize = new Vector2(150, 150);
        public int brushSize_CanvasPixel = 4;
        public Color[] Colors = new Color[] {Color.black};

        [Range(0.0f, 0.1f)]
        public float CompareThreshold = 0.05f;

        public Vector2 DebugPosition = new Vector2(128, 128);


        ///////////////////////////////////////////////////////////////////////////////////////////


        void Start()
        {
            Initialise();
            if (actionModule)
            {
                actionModule.Event_Activation += Launch;
            }
        }

        /////--1--/////
        //Fonction classique, permet de lancer la fenêtre de dessin à l'aide d'un  bouton
        //Est trigger par le bouton attaché à l'instance de cette classe, et passe une référence à l'instance
        //de la classe dans la variable de classe statique de PikuPaint

        public void Launch(NPC npc, int param)
        {
            PikuPaint.S.Launch(this);
        }
         
        /////--2--/////
        //Initialisation d'une instance de DrawingArea
        
        public void Initialise()
        {
            // Create render texture
            Texture = new RenderTexture((int) PixelSize.x, (int) PixelSize.y, 0, RenderTextureFormat.Default);
            Texture.anisoLevel = 0;
            Texture.antiAliasing = 1;
            Texture.filterMode = FilterMode.Point;
            Texture.wrapMode = TextureWrapMode.Clamp;


            Material.SetTexture("_MainTex", Texture);


            // If there is no data, draw the base texture
            if (!Load())
                Graphics.Blit(EmptyTexture, Texture);
        }

        [ExposeInEditor(RuntimeOnly = true)]
        public bool Load()
        {
            // Get the data to save
            var data = DataManager.Get<string>(gameObject.name);
            if (data == null) return false;


            // Convert it to a byte array
            var bytes = System.Convert.FromBase64String(data);

            // Create a temporary texture and blit it to the drawing texture 
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(bytes);

            tex.anisoLevel = 0;
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;

            Graphics.Blit(tex, Texture);
            Destroy(tex);

            return true;
        }

        [ExposeInEditor(RuntimeOnly = true)]
        public void Save()
        {
            // Create a temporary texture and copy the drawing texture to it
            Texture2D tex = new Texture2D(Texture.width, Texture.height);
            tex.anisoLevel = 0;
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;

            RenderTexture.active = Texture;
            tex.ReadPixels(new Rect(0, 0, Texture.width, Texture.height), 0, 0);
            tex.Apply();

            RenderTexture.active = null;


            // Encode it to png
            var bytes = tex.EncodeToPNG();
            Destroy(tex);


            // Convert the bytes to a string
            string base64 = System.Convert.ToBase64String(bytes);


            // Save it to the data manager
            DataManager.Set(gameObject.name, base64);
        }

        [ExposeInEditor(RuntimeOnly = true)]
        public void Clear()
        {
            DataManager.Remove(gameObject.name);
            Graphics.Blit(EmptyTexture, Texture);
        }

        public bool IsEmpty()
        {
            // Create a temporary texture and copy the drawing texture to it
            Texture2D tex = new Texture2D(Texture.width, Texture.height);
            tex.anisoLevel = 0;
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;

            RenderTexture.active = Texture;
            tex.ReadPixels (new Rect(0, 0, Texture.width, Texture.height), 0, 0);
            tex.Apply();

            RenderTexture.active = null;


            // Get the pixels
            var pixels  = tex.GetPixels();
            Destroy(tex);
            var pixels2 =  ((Texture2D)EmptyTexture).GetPixels();


            // Compare it to an empty texture
            for (int i = 0; i < pixels.Length; i++)
            {
                Vector3 a = new Vector3(pixels[i].r, pixels[i].g, pixels[i].b);
                Vector3 b = new Vector3(pixels2[i].r, pixels2[i].g, pixels2[i].b);

                if ((a - b).sqrMagnitude > CompareThreshold)
                    return false;
            }

            return true;
        }


        public void DrawPixelSpace(Vector2 position, int brushIndex, int pixelHeight, Color color)
        {
            // Pick the right brush
            var brush = Brushes[brushIndex];


            // Send the color
            BrushMaterial.SetColor("_Color", color);            
            
            
            RenderTexture.active = Texture;
            {
                GL.PushMatrix();
                GL.LoadPixelMatrix(0, Texture.width, Texture.height, 0);


                int pixelWidth = Mathf.RoundToInt(pixelHeight * (brush.width / (float) brush.height));
                Graphics.DrawTexture(
                    new Rect(position.x - pixelWidth / 2f, position.y - pixelHeight / 2f, pixelWidth, pixelHeight),
                    brush, BrushMaterial);

                GL.PopMatrix();
            }
            RenderTexture.active = null;
        }
        
        
        public void DrawNormalisedSpace(Vector2 position, int brushIndex, int pixelHeight, Color color)
        {
            Vector2 pixel = new Vector2(
                position.x * Texture.width,
                position.y * Texture.height);
            
            DrawPixelSpace(pixel, brushIndex, pixelHeight, color);
        }


        [ExposeInEditor(RuntimeOnly = true)]
        public void DrawDebug()
        {
            var brush = Brushes[0];

            RenderTexture.active = Texture;
            {
                GL.PushMatrix();
                GL.LoadPixelMatrix(0, Texture.width, Texture.height, 0);

                Graphics.DrawTexture(
                    new Rect(DebugPosition.x - brush.width / 2f, DebugPosition.y - brush.height / 2f, brush.width,
                        brush.height), brush);

                GL.PopMatrix();
            }
            RenderTexture.active = null;
        }

        public void ResetCanvas()
        {
            Graphics.Blit(EmptyTexture, Texture);
        }
    }
}
