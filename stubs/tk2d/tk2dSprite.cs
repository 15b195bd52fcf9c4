// Stand-in for 2D Toolkit's tk2dSprite: a plain sprite (64x64 units for blank art, times scale).
public class tk2dSprite : tk2dBaseSprite
{
}
