// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays a clip of its Library on the sprite of its object, one frame after another at the clip's frame rate (game time); a clip without frames ends at once.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    private tk2dSpriteAnimationClip _clip;
    private float _time;
    private bool _playing;

    public tk2dSpriteAnimation Library { get; set; }

    public void Play(string name)
    {
        if (Library == null)
            return;
        _clip = Library.GetClipByName(name);
        _time = 0f;
        _playing = true;
        ShowFrame(0);
    }

    private void Update()
    {
        if (!_playing || _clip == null)
            return;
        int count = _clip.frames.Length;
        if (count == 0 || _clip.fps <= 0f)
        {
            _playing = false;
            return;
        }
        _time += Time.deltaTime;
        int frame = Mathf.FloorToInt(_time * _clip.fps);
        if (frame >= count)
        {
            if (!_clip.loop)
            {
                ShowFrame(count - 1);
                _playing = false;
                return;
            }
            frame %= count;
        }
        ShowFrame(frame);
    }

    private void ShowFrame(int index)
    {
        if (_clip == null || index < 0 || index >= _clip.frames.Length)
            return;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        tk2dSpriteAnimationFrame frame = _clip.frames[index];
        if (sprite != null && frame != null)
            sprite.SetSprite(frame.spriteCollection, frame.spriteId);
    }
}
