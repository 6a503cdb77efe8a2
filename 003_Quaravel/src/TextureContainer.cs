using System.Collections.Generic;
using UnityEngine;

namespace Quaravel {
    /// <summary>
    /// Class that holds reference for a decoded gif. Contains the texture(s) loaded for this animation, as well as its UV dimensions.
    /// Also has a check for if it contains a gif animation or a still image (since unigif was giving incorrect indications if image was still or animated
    /// </summary>
    public class TextureContainer {
        /// <summary>
        /// Null when built with no texture or no frames, which HasTexture and IsAnimated both treat
        /// as empty.
        /// </summary>
        private List<AnimationFrame> _textureList;  // List of all sizeReduction load textures for this gif. Each frame in a gif animation has its own texture
        private int _width = 0;     // Width of all texture images in this object.
        private int _height = 0;    // Height of all texture images in this object.

        /// <summary>
        /// Wraps a still image as a single frame with zero delay.
        /// </summary>
        public TextureContainer(Texture2D pTexture, int pWidth, int pHeight) {
            if (pTexture != null) {
                _textureList = new List<AnimationFrame>();
                _textureList.Add(new AnimationFrame(pTexture, 0.0f));
            }
            _width = pWidth;
            _height = pHeight;
        }

        /// <summary>
        /// The list is copied, so later changes to the caller's list do not affect this container.
        /// </summary>
        internal TextureContainer(List<AnimationFrame> pTextureFrames, int pWidth, int pHeight) {
            if (pTextureFrames != null && pTextureFrames.Count > 0) {
                _textureList = new List<AnimationFrame>(pTextureFrames);
            }
            _width = pWidth;
            _height = pHeight;
        }

        /// <summary>
        /// Two or more frames means animated; one frame is a still image.
        /// </summary>
        internal bool IsAnimated {
            get {
                return _textureList != null && _textureList.Count > 1;
            }
        }

        public bool HasTexture {
            get {
                return _textureList != null && _textureList.Count > 0;
            }
        }

        public int Width {
            get {
                return _width;
            }
        }

        public int Height {
            get {
                return _height;
            }
        }

        /// <summary>
        /// For animations this is the first frame.
        /// </summary>
        public Texture2D Texture {
            get {
                if (HasTexture) {
                    return _textureList[0].Texture;
                }
                return null;
            }
        }

        internal List<AnimationFrame> TextureFrames {
            get {
                return _textureList;
            }
        }

        /// <summary>
        /// Destroys every frame texture and empties the list, after which HasTexture is false.
        /// </summary>
        internal void DestroyTextures() {
            if (HasTexture) {
                for (int loop=0; loop<_textureList.Count; loop++) {
                    GameObject.Destroy(_textureList[loop].Texture);
                }
                _textureList.Clear();
            }
        }

        internal class AnimationFrame {
            private Texture2D _texture;
            private float _delayInSeconds;

            public AnimationFrame(Texture2D pTexture, float pDelayInSeconds) {
                _texture = pTexture;
                _delayInSeconds = pDelayInSeconds;
            }

            public Texture2D Texture {
                get {
                    return _texture;
                }
            }

            public float DelayInSeconds {
                get {
                    return _delayInSeconds;
                }
            }
        }
    }
}
