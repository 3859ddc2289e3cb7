/*
 * Provides the game form's low-level services: key mapping, drawing primitives and images, bitmap
 * fonts with word wrap, music control and save files. Key handlers pass raw codes through
 * getFixedKey into lastKeyBuffer and lastKeyRelease. Line and rectangle helpers share the color
 * field and draw to graphics. Slot-based image drawing goes to backBuffer when drawBackBuffer is
 * set, using bitmaps loaded on demand from embedded PNGs into IMGs and fIMGs. Music state moves
 * between curMedia, nextMedia, queuedMedia and pausedMedia through playMedia, clearMedia and
 * checkMediaState. Saving and loading serialize through the shared fileData buffer, so global game
 * data is written before level data reuses it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ResidentEvilWindowsMobile
{
    public partial class ResidentEvilWM : Form
    {
        /// <summary>
        /// Releases designer components only on an explicit dispose, not on the finalizer path,
        /// then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the game timer and the form settings. The timer starts enabled with a 50 ms
        /// interval, so gameTimer_Tick runs roughly 20 times a second once the message loop runs.
        /// The window is maximized, so the 176x220 client size is only the starting size.
        /// </summary>
        private void InitializeComponent()
        {
            this.gameTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // gameTimer
            // 
            this.gameTimer.Enabled = true;
            this.gameTimer.Interval = 50;
            this.gameTimer.Tick += new System.EventHandler(this.gameTimer_Tick);
            // 
            // ResidentEvilWM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 220);
            this.Name = "ResidentEvilWM";
            this.Text = "Resident Evil Genesis";
            this.WindowState = FormWindowState.Maximized;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ResidentEvilWM_Paint);
            this.Resize += new System.EventHandler(this.ResidentEvilWM_Resize);
            this.LostFocus += new System.EventHandler(this.ResidentEvilWM_LostFocus);
            this.GotFocus += new System.EventHandler(this.ResidentEvilWM_GotFocus);
            this.ResumeLayout(false);

        }
        private Random randLib = new Random();
        private Player player = new Player();
        /// <summary>
        /// One flag per level, stored byte for byte in the global save data.
        /// </summary>
        private bool[] autoLoadLevel = new bool[TOTAL_LEVELS];
        private Feedback[] feedbacks = new Feedback[TOTAL_FEEDBACKS];
        private Projectile[] projectiles = new Projectile[TOTAL_PROJECTILES];
        /// <summary>
        /// zOrder and zType are parallel arrays of TOTAL_ZORDERS entries.
        /// </summary>
        private short[] zOrder = new short[TOTAL_ZORDERS];
        private sbyte[] zType = new sbyte[TOTAL_ZORDERS];
        private Dialog curDialogue = new Dialog();
        private REEvent[] eventQueue = new REEvent[TOTAL_EVENT_QUEUE];
        private REEvent scratchEvent = new REEvent();
        /// <summary>
        /// IMGs holds each loaded image slot. fIMGs holds mirrored copies, which loadRawImage fills
        /// only for object slots. isImageFlipped records each slot's current flip state for
        /// drawFlippedImage.
        /// </summary>
        private Image[] IMGs = new Image[TOTAL_IMAGES];
        private Image[] fIMGs = new Image[TOTAL_IMAGES];
        private bool[] isImageFlipped = new bool[TOTAL_IMAGES];
        /// <summary>
        /// A 50 by 50 grid of signed bytes, with each row allocated separately.
        /// </summary>
        private sbyte[][] aStarData = new sbyte[][]
        {
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50],
            new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50], new sbyte[50]
        };
        private AStarNode[] aStarNodes = new AStarNode[ASTAR_MAX_NODES*3];
        /// <summary>
        /// chairGems and poolBalls are written whole, in this order, by saveResidentEvilData.
        /// </summary>
        private sbyte[] chairGems = new sbyte[MAX_GEMS];
        private sbyte[] poolBalls = new sbyte[TOTAL_POOLBALLS];
        private char[] textBuffer = new char[256];
        private char[] charBuffer = new char[8];
        private bool[] neighbors = new bool[(int)NeighborTileState.TOTAL_NEIGHBORS];
        /// <summary>
        /// Sets magenta (255,0,255) as the transparent color key for every draw that passes
        /// imageAttributes, then builds the form and timer, then loads application data. Forms
        /// timer ticks arrive through the message loop, so none fire before initAppData returns.
        /// </summary>
        public ResidentEvilWM()
        {
            imageAttributes.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
            this.InitializeComponent();
            this.initAppData();
        }

        /// <summary>
        /// Scales option 1 of menu BASE_MENUS+1 by 64, so a value of 3 gives 192. setMediaVolume
        /// uses this as its ceiling.
        /// </summary>
        public int MIDIVOLUME()
		{
			return(menus[BASE_MENUS+1].options[1].curValue << 6);
		}

        

        /// <summary>
        /// Saves the options and stops music before clearing running, so both happen while the app
        /// still counts as running.
        /// </summary>
        private void exitApp(bool notifyMIDlet)
		{
			this.saveResidentEvilOptions();
			this.clearMedia();

            this.running = false;
		}



        /// <summary>
        /// Translates a platform key code into the game's small key numbers; unmatched codes give
        /// 0. Several codes can share a number: Enter and two negative codes all give 13, and
        /// Space, period and F1 all give 1. Arrow keys first map to AVK_* values or 16, and the
        /// checks below fold those onto the numbers used by letter keys.
        /// </summary>
        private int getFixedKey(int keyCode)
        {
            int ke = 0;
            switch (keyCode)
            {
                case (int)Keys.Enter:
                case -5:
                case -99999:
                    ke = 13;
                    break;
                case -6:
                    ke = 18;
                    break;
                case -7:
                    ke = AVK_SOFT2;
                    break;
                case -8:
                case -99998:
                    ke = 20;
                    break;
                case (int)Keys.Up:
                    ke = AVK_UP;
                    break;
                case (int)Keys.Left:
                    ke = AVK_LEFT;
                    break;
                case (int)Keys.Right:
                    ke = AVK_RIGHT;
                    break;
                case (int)Keys.Down:
                    ke = 16;
                    break;
                case (int)Keys.Y:
                    ke = 2;
                    break;
                case (int)Keys.U:
                case (int)Keys.W:
                    ke = 3;
                    break;
                case (int)Keys.I:
                    ke = 4;
                    break;
                case (int)Keys.A:
                case (int)Keys.H:
                    ke = 5;
                    break;
                case (int)Keys.J:
                case (int)Keys.S:
                    ke = 6;
                    break;
                case (int)Keys.D:
                case (int)Keys.K:
                    ke = 7;
                    break;
                case (int)Keys.B:
                    ke = 8;
                    break;
                case (int)Keys.N:
                    ke = 9;
                    break;
                case (int)Keys.M:
                    ke = 10;
                    break;
                case (int)Keys.Space:
                case (int)Keys.OemPeriod:
                case (int)Keys.F1:
                    ke = 1;
                    break;
                case (int)Keys.F2:
                    ke = 20;
                    break;

            }

            // Folds the directional results onto the letter-key values: Up becomes 3 like U and W,
            // Down (16) becomes 6 like J and S, Left becomes 5 like A and H, and Right becomes 7
            // like D and K.
            if (ke == AVK_UP)
            {
                ke = 3;
            }
            else if (ke == 16)
            {
                ke = 6;
            }
            else if (ke == AVK_LEFT)
            {
                ke = 5;
            }
            else if (ke == AVK_RIGHT)
            {
                ke = 7;
            }


            return ke;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // F20 and F21 are dropped, so they leave the stored key unchanged.
            if (e.KeyCode == Keys.F21 || e.KeyCode == Keys.F20)
            {
                return;
            }
            // Only one pending press is held: a second press before the value is consumed replaces
            // the first.
            this.lastKeyBuffer = this.getFixedKey((int)e.KeyCode);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F21 || e.KeyCode == Keys.F20)
            {
                return;
            }
            this.lastKeyRelease = this.getFixedKey((int)e.KeyCode);
        }

        /// <summary>
        /// Same mapping as OnKeyDown, for callers holding a raw key code. F20 and F21 are not
        /// filtered on this path.
        /// </summary>
        protected void keyPressed(int keyCode)
		{
			this.lastKeyBuffer = this.getFixedKey(keyCode);	
		}


        protected void keyReleased(int keyCode)
		{
			this.lastKeyRelease = this.getFixedKey(keyCode);
		}

        /// <summary>
        /// Compares against lastKey, which is a separate field from the lastKeyBuffer and
        /// lastKeyRelease written by the key handlers.
        /// </summary>
        private bool isKeyPressed(int keyCode)
		{
			return (lastKey == keyCode);
		}

        /// <summary>
        /// Keeps the low 8 bits of Random.Next, giving 0 to 255.
        /// </summary>
        public int getRandom()
        {
            return (randLib.Next() & 0xFF);
        }

        /// <summary>
        /// Packs four byte draws into one int, with the first draw in the top byte. When that
        /// byte's high bit is set the packed value is negative and abs flips it: bytes 0x80, 0, 0,
        /// 1 give -2147483647, which becomes 2147483647.
        /// </summary>
        private int getRandomInt()
        {
            return abs((getRandom() << 24) | (getRandom() << 16) | (getRandom() << 8) | (getRandom()));
        }

        /// <summary>
        /// Each primitive builds a temporary pen or brush from the shared color field, so setColor
        /// must come before drawing. The pen or brush is disposed right after the single call.
        /// </summary>
        private void drawLine(int sx, int sy, int ex, int ey)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawLine(pen, sx, sy, ex, ey);
            }
        }

        /// <summary>
        /// GDI+ outlines cover width+1 by height+1 pixels. Subtracting 1 makes drawRect(0,0,10,10)
        /// cover the same 10x10 pixels as fillRect(0,0,10,10).
        /// </summary>
        private void drawRect(int x, int y, int dx, int dy)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawRectangle(pen, x, y, dx - 1, dy - 1);
            }
        }

        private void fillRect(int x, int y, int dx, int dy)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, x, y, dx, dy);
            }
        }

        private void setColor(int r, int g, int b)
        {
            this.color = Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Unpacks a 0xRRGGBB int, so 0x336699 becomes 51, 102, 153. Bits above 23 are dropped, and
        /// the resulting color is fully opaque.
        /// </summary>
        private void setColorInt(int color)
        {
            this.setColor((color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF);
        }

        /// <summary>
        /// Replaces the clip outright rather than intersecting it. drawText relies on this to
        /// restore a saved clip.
        /// </summary>
        private void setClip(int x, int y, int dx, int dy)
        {
            graphics.Clip = new Region(new Rectangle(x, y, dx, dy));
        }
        /// <summary>
        /// Narrows the current clip to its overlap with the given rectangle. An empty clip is left
        /// as it is. Otherwise the clip's bounds, truncated to whole pixels, are intersected: clip
        /// (0,0,176,220) with (100,200,50,50) gives (100,200,50,20). A non-rectangular region
        /// becomes its bounding box.
        /// </summary>
        private void intersectClip(int x, int y, int dx, int dy)
        {
            if (graphics.Clip.GetBounds(graphics).Width == 0 || graphics.Clip.GetBounds(graphics).Height == 0) return;

            Rectangle newBounds = Rectangle.Intersect(Rectangle.Truncate(graphics.Clip.GetBounds(graphics)), new Rectangle(x, y, dx, dy));
            graphics.Clip = new Region(newBounds);
        }



        private int abs(int num) //abs*
        {
            return num > 0 ? num : -num;
        }

        private int max(int num1, int num2) //max*
        {
            return num1 > num2 ? num1 : num2;
        }

        private int min(int num1, int num2) //min*
        {
            return num1 < num2 ? num1 : num2;
        }

        /// <summary>
        /// Returns min when num is below it, max when num is above it, and num otherwise. clamp(15,
        /// 0, 10) gives 10 and clamp(-3, 0, 10) gives 0.
        /// </summary>
        private int clamp(int num, int min, int max)
        {
            return min <= num ? (num <= max ? num : max) : min;
        }

        private int sqr(int n)
        {
            return n * n;
        }

        /// <summary>
        /// Integer square root rounded down, built one bit at a time from the top. root holds twice
        /// the partial answer, so it is halved on return. Negative input returns -1. Tracing n =
        /// 10: places 15 to 2 fail. Place 1 subtracts 4 (n=6, root=4), then place 0 subtracts 5
        /// (n=1, root=6), so the result is 3.
        /// </summary>
        private int sqrt(int n)
        {
            if (n < 0) return -1;
            int tmp;
            int root = 0;
            for (int place = 15; place >= 0; place--)
            {
                tmp = root + (1 << place);
                if (n >= tmp << place)
                {
                    n -= tmp << place;
                    root |= 2 << place;
                }
            }
            return (root >> 1);
        }

        /// <summary>
        /// Loads an image slot on first use and caches it; a slot that is already filled returns
        /// true at once. The slot's range picks the resource name. Object slots use 'o' plus a
        /// mirrored companion that goes into fIMGs, tile slots use 't', item slots use 'w', and all
        /// other slots take a name from IDI_OBJECT. Any exception while loading returns false.
        /// </summary>
        private bool loadRawImage(int imageIndex, int resIndex)
        {
            string filename;
            string flippedFilename = "";

            if (IMGs[imageIndex] != null)
            {
                return true;
            }
            else if (imageIndex >= USE_IMAGE_OBJECTS && imageIndex < USE_IMAGE_OBJECTS + OBJECTS_IMAGES)
            {
                filename = "o" + resIndex;
                flippedFilename = "flipped.o" + resIndex + "f";
            }
            else if (imageIndex >= USE_IMAGE_OBJECTS + OBJECTS_IMAGES && imageIndex < USE_IMAGE_OBJECTS + OBJECTS_IMAGES + TILE_IMAGES)
            {
                filename = "t" + resIndex;
            }
            else if (imageIndex >= USE_IMAGE_OBJECTS + OBJECTS_IMAGES + TILE_IMAGES && imageIndex < USE_IMAGE_OBJECTS + OBJECTS_IMAGES + TILE_IMAGES + ITEM_IMAGES)
            {
                filename = "w" + resIndex;
            }
            else
            {
                filename = new string(IDI_OBJECT[resIndex]);
            }

            // Forces a collection and waits for finalizers before decoding, so memory held by
            // dropped images is reclaimed before the new bitmap is allocated.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            try
            {
                if (imageIndex >= USE_IMAGE_OBJECTS && imageIndex < USE_IMAGE_OBJECTS + OBJECTS_IMAGES)
                {
                    System.IO.Stream file =
                    this.GetType().Assembly.GetManifestResourceStream("ResidentEvilWindowsMobile.images." + filename + ".png");

                    IMGs[imageIndex] = new Bitmap(file);

                    file =
                    this.GetType().Assembly.GetManifestResourceStream("ResidentEvilWindowsMobile.images." + flippedFilename + ".png");
                    // The mirrored copy lets drawImage draw object slots mirrored in one call
                    // instead of column by column.
                    fIMGs[imageIndex] = new Bitmap(file);
                }
                else
                {
                    System.IO.Stream file =
                    this.GetType().Assembly.GetManifestResourceStream("ResidentEvilWindowsMobile.images." + filename + ".png");

                    IMGs[imageIndex] = new Bitmap(file);
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            if (IMGs[imageIndex] == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only drops the reference. The slot then reads as empty, so the next loadRawImage for it
        /// reloads from the resource.
        /// </summary>
        private void freeRawImage(int imageIndex)
        {
            if (IMGs[imageIndex] != null)
            {
                IMGs[imageIndex] = null;
            }
        }

        /// <summary>
        /// Empties every slot from 0 up to the sum of all image group sizes, the same range that
        /// freeImages walks.
        /// </summary>
        private bool initImages()
        {
            for (int i = 0; i < USE_IMAGE_OBJECTS + OBJECTS_IMAGES + TILE_IMAGES + ITEM_IMAGES + WEAPON_FLASH_IMAGES + SPRAY_NODE_IMAGES + SPRAY_IMAGES + GIB_IMAGES + BLOOD_SPRAY_IMAGES; i++)
            {
                IMGs[i] = null;
            }
            return true;
        }

        private void freeImages()
        {
            for (int i = 0; i < USE_IMAGE_OBJECTS + OBJECTS_IMAGES + TILE_IMAGES + ITEM_IMAGES + WEAPON_FLASH_IMAGES + SPRAY_NODE_IMAGES + SPRAY_IMAGES + GIB_IMAGES + BLOOD_SPRAY_IMAGES; i++)
            {
                this.freeRawImage(i);
            }
        }


        /// <summary>
        /// Draws a region of a cached image slot. The target is backBuffer when drawBackBuffer is
        /// set, and the screen graphics otherwise. Rectangles that miss the target are skipped; the
        /// back-buffer test uses an area 180 pixels wider and 90 taller than the screen. The slot
        /// must already be loaded, because IMGs is read without a check.
        /// </summary>
        private void drawImage(int imageIndex,
            int x,
            int y,
            int w,
            int h,
            int sx,
            int sy,
            int flags)
        {
            Graphics use_graphics;

            if (drawBackBuffer)
            {
                use_graphics = backBuffer;

                if (!rectIntersect(x, y, w, h, 0, 0, screenWidth + 180, screenHeight + 90))
                {
                    return;
                }
            }
            else
            {
                use_graphics = graphics;

                if (!rectIntersect(x, y, w, h, 0, 0, screenWidth, screenHeight))
                {
                    return;
                }
            }

            // Mirrored object slots draw their pre-mirrored fIMGs bitmap. Other slots are copied
            // one pixel column at a time in reverse order; with w = 3, source column sx lands at
            // x+2 and sx+2 lands at x.
            if ((flags & TRANS_MIRROR) != 0)
            {
                if (imageIndex >= USE_IMAGE_OBJECTS && imageIndex < USE_IMAGE_OBJECTS + OBJECTS_IMAGES)
                {
                    use_graphics.DrawImage(fIMGs[imageIndex], new Rectangle(x, y, w, h), sx, sy, w, h, GraphicsUnit.Pixel, imageAttributes);
                }
                else
                {
                    for (int i = 0; i < w; i++)
                    {
                        use_graphics.DrawImage(IMGs[imageIndex], new Rectangle(x + w - 1 - i, y, 1, h), sx + i, sy, 1, h, GraphicsUnit.Pixel, imageAttributes);
                    }
                }
            }
            else
            {
                use_graphics.DrawImage(IMGs[imageIndex], new Rectangle(x, y, w, h), sx, sy, w, h, GraphicsUnit.Pixel, imageAttributes);
            }
        }
        /// <summary>
        /// Draws an Image object straight to the screen graphics, with no culling, back buffer or
        /// mirroring.
        /// </summary>
        private void drawImage(Image img,
                               int x,
                               int y,
                               int w,
                               int h,
                               int sx,
                               int sy,
                               int flags)
        {
            graphics.DrawImage(img, new Rectangle(x, y, w, h), sx, sy, w, h, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws a sprite positioned relative to a tile, first calling flipImage when the slot's
        /// recorded flip state differs from the one requested. Negative source offsets get 256
        /// added, so -56 reads as 200.
        /// </summary>
        private void drawFlippedImage(int index, int x, int y, int xoff, int yoff, int w, int h, int sx, int sy, int flags, bool flip)
        {

            if (isImageFlipped[index] != flip)
            {
                flipImage(index);
            }
            if (sx < 0)
                sx += 256;
            if (sy < 0)
                sy += 256;
            if (!flip)
            {
                x = x + xoff;
                y = y + yoff;
            }
            else if (index == USE_IMAGE_OBJECTS)
            {
                x = x + xoff;
                y = y + yoff;
            }
            else
            {
                // Mirrored sprites measure their x offset from the right edge of the tile: xoff 2
                // with w 10 puts the sprite's right side 2 pixels inside the tile's right edge.
                // The USE_IMAGE_OBJECTS slot keeps the unmirrored offset in the branch above.
                x = x + TILE_WIDTH - xoff - w;
                y = y + yoff;
            }
            // Any other flags are replaced, so a flipped draw carries only TRANS_MIRROR.
            if (flip)
                flags = TRANS_MIRROR;

            drawImage(index, x, y, w, h, sx, sy, flags);
        }
        /// <summary>
        /// Draws one glyph and returns its advance width. Standard fonts are built from filled
        /// rectangles described in fontLib and drawn in the current color. Raw-file fonts copy one
        /// cell from an image slot. Control characters, and standard glyphs with no data, return 0.
        /// </summary>
        private int drawChar(char letter, int x, int y, int font, int flags)
        {
            int i, kerning;
            int w = 0;

            if (fontType[font] == FONT_STD)
            {
                if (letter < 32)	// skip control characters
                    return 0;

                // Shifting by 32 makes space index 0. Each index owns two table bytes at
                // fontSource plus index*2.
                letter = (char)(letter - 32);

                // get the char data from the letter table...
                int pdat = fontSource[font] + letter * 2;

                // A zero entry past '@' falls back 64 bytes, which is 32 characters. For example,
                // 'a' (index 65, offset 130) reuses the entry of 'A' (index 33, offset 66).
                if (fontLib[pdat] == 0 && letter > '@')
                    pdat -= 64;	// if it points to another char in case of lowercase, shift it a bit
                if (fontLib[pdat] == 0)	// if there is no letter data, skip
                    return 0;

                // The two table bytes locate the glyph record at first*10 + second past
                // fontSource. The record holds a rectangle count, then a byte with kerning in the
                // high nibble and width in the low nibble, then two bytes per rectangle.
                int pchr = fontSource[font] + fontLib[pdat] * 10 + fontLib[pdat + 1];	// with table data, get the pointer to the char struct

                if ((flags & RE_DRAWTEXT_BIGFONT) != 0)	// use kerning for when rendering to big text
                {
                    kerning = (fontLib[pchr + 1] >> 4) & 15;
                    w = fontLib[pchr + 1] & 15;	// BF characters include kerning data to make spacing look nice
                }
                else
                {
                    kerning = 0;
                    w = fontWidth[font];
                }
                for (i = 0; i < fontLib[pchr]; i++)	// go thourgh all lines to build chars
                {
                    int pcharset = pchr + 2 + i * 2;
                    int drawX, drawY;
                    // In each rectangle byte, the high nibble is the offset and the low nibble is
                    // the size. For example, 0x31 is a strip 1 pixel wide starting 3 pixels in.
                    int xp = (fontLib[pcharset] & 15);	// treadthe 4 bits chars data
                    int yp = (fontLib[pcharset + 1] & 15);
                    if ((flags & RE_DRAWTEXT_FLIP) != 0)	// depending on modifier, change the rendering
                        drawX = fontWidth[font] - ((fontLib[pcharset] >> 4) & 15) - xp + x;	// and for it font width, since there are chars to the left
                    else
                        drawX = ((fontLib[pcharset] >> 4) & 15) + x;	// as we are advancing from left to right, we just add origin x

                    if ((flags & RE_DRAWTEXT_UPSIDEDOWN) != 0)	// same here for upside down fonts
                        drawY = fontHeight[font] - ((fontLib[pcharset + 1] >> 4) & 15) - yp + y;
                    else
                        drawY = ((fontLib[pcharset + 1] >> 4) & 15) + y;

                    drawX -= kerning;	// the kerning in BF chars
                    fillRect(drawX, drawY, xp, yp);
                }
                // Space has no rectangles, so its advance comes from fontSpaceW.
                if (letter == 0)
                    w = fontSpaceW[font];
            }
            else if (fontType[font] == FONT_RAW_FILE)
            {
                // Raw fonts lay out characters in rows of 8 cells. Letters past '`' subtract 64,
                // so lowercase reuses the uppercase cells. 'A' gives index 33, which is row 4,
                // column 1, so its cell starts one fontWidth across and four fontHeights down.
                letter = (char)(letter - ((letter > '`') ? 64 : 32));
                int srcY = letter / 8;
                int srcX = letter - (srcY * 8);
                srcX *= fontWidth[font];
                srcY *= fontHeight[font];
                // For raw fonts, fontSource holds an image slot index, so this call goes through
                // the slot overload and its culling.
                drawImage(fontSource[font], x, y, fontWidth[font], fontHeight[font], srcX, srcY, 0);

                w = fontWidth[font];
            }
            return w;
        }


        /// <summary>
        /// Measures text the same way drawStringLen advances through it. Big-font text adds each
        /// glyph's own width plus 1 and skips glyphs with no data. Other fonts count fontWidth+1
        /// per character. One trailing gap is removed, so 5 characters of a 6-wide font measure
        /// 5*7-1 = 34.
        /// </summary>
        private int stringWidthLen(char[] str, int start, int length, int font, int flags)
        {
            int i;
            int w = 0;

            if ((flags & RE_DRAWTEXT_BIGFONT) != 0)	// for BF fonts, add kerning
            {

                for (i = 0; i < length; i++)	// do it for every letter as KD is per letter
                {
                    char letter = str[start + i];
                    if (letter >= 32)
                    {
                        letter = (char)(letter - 32);
                        int pdat = fontSource[font] + letter * 2;

                        if (fontLib[pdat] == 0 && letter > '@')
                            pdat -= 64;
                        if (fontLib[pdat] != 0)
                        {
                            int pchr = fontSource[font] + fontLib[pdat] * 10 + fontLib[pdat + 1];
                            if (letter != 0)
                                w += (fontLib[pchr + 1] & 15) + 1;	// add 1 to separate chars a bit
                            else
                                w += fontSpaceW[font] + 1;
                        }
                    }
                }
            }
            else
                w = length * (fontWidth[font] + 1);	// gross aproximation, as fonts are fixed wide

            w--;	// remove last spacing

            return w;
        }

        private int stringWidth(char[] str, int font, int flags)
        {
            return stringWidthLen(str, 0, str.Length, font, flags);
        }

        /// <summary>
        /// Draws a run of characters and returns the x just past the last one, including its
        /// 1-pixel gap. Centering moves the start left by half the measured width, and right
        /// alignment moves it by the full width. Only the big-font bit reaches drawChar, so each
        /// glyph is drawn unmirrored.
        /// </summary>
        private int drawStringLen(char[] str, int start, int length, int x, int y, int font, int flags)
        {
            int i;
            int drawTextFlags;

            if ((flags & RE_DRAWTEXT_BIGFONT) != 0)
                drawTextFlags = RE_DRAWTEXT_BIGFONT;
            else
                drawTextFlags = 0;

            if ((flags & RE_DRAWTEXT_CENTER) != 0)	// drawText justification
                x -= this.stringWidthLen(str, start, length, font, flags) / 2;
            if ((flags & RE_DRAWTEXT_RIGHT) != 0)
                x -= this.stringWidthLen(str, start, length, font, flags);

            for (i = 0; i < length; i++)		// one letter at a time
                x += drawChar(str[start + i], x, y, font, drawTextFlags) + 1;	// draw each char in a single way

            return x;
        }

        private int drawString(char[] str, int x, int y, int font, int flags)
        {
            return this.drawStringLen(str, 0, str.Length, x, y, font, flags);
        }

        /// <summary>
        /// Copies the string into a new char array on every call.
        /// </summary>
        private int drawString(string str, int x, int y, int font, int flags)
        {
            return this.drawString(str.ToCharArray(), x, y, font, flags);
        }

        private int drawText(string str, int start, int x, int y, int left, int top, int right, int bottom, int font, int flags)
        {
            return this.drawText(str.ToCharArray(), start, x, y, left, top, right, bottom, font, flags);
        }

        /// <summary>
        /// Word-wraps text into the box from left to right and top to bottom, starting at (x, y),
        /// and returns the height used. The box becomes the clip while drawing, and the previous
        /// clip bounds are restored afterwards. Spaces, '~' and the end of the text are break
        /// points, and '~' also forces a new line. RE_DRAWTEXT_NOTDRAW measures without drawing.
        /// RE_DRAWTEXT_NOOVER stops once a line would start at or below bottom.
        /// </summary>
        private int drawText(char[] str, int start, int x, int y, int left, int top, int right, int bottom, int font, int flags)	// completelly forzed to
        {																							// work as DrawText
            int posY, lineBreak, lastBreak, j, i;
            char letter;
            bool areaHit;
            int tmpClipX, tmpClipY, tmpClipWidth, tmpClipHeight;

            // Only the bounding rectangle of the old clip is saved, so a non-rectangular clip
            // comes back as its bounds.
            tmpClipX = (int)graphics.Clip.GetBounds(graphics).X;
            tmpClipY = (int)graphics.Clip.GetBounds(graphics).Y;
            tmpClipWidth = (int)graphics.Clip.GetBounds(graphics).Width;
            tmpClipHeight = (int)graphics.Clip.GetBounds(graphics).Height;
            this.setClip(left, top, right - left, bottom - top);	// text area

            posY = y;	// lineBreak is a position inside str, lastBreak too. lastBreak = index of chars since the last separator (space)

            lastBreak = 0;	// this in turn, are to solve the fixed width issue we have with the fonts, so no space-only word is breaked down...

            lineBreak = 0;

            letter = (char)0;
            i = str.Length;
            // j counts characters from start. After each emitted line, start moves past the break,
            // and j, lastBreak and lineBreak are rebased by the same amount.
            for (j = 0; ; j++)
            {
                letter = start + j < i ? str[start + j] : (char)0;
                // Worked case: for "AB CD" where only "AB" fits, the space sets lineBreak to 2. At
                // the end of the text the full width reaches right, so "AB" is drawn and start
                // moves to 3. The remaining "CD" (lastBreak 2) is then drawn on the next line, and
                // the result is two line heights.
                if (letter == 0 || letter == ' ' || letter == '~')	// every string and space sets linebreaking
                {
                    lastBreak = j;
                    if ((flags & RE_DRAWTEXT_CENTER) != 0)
                        areaHit = (x + (this.stringWidthLen(str, start, lastBreak, font, flags) >> 1)) >= right;	// centered and right aligned texts									// forces to test the area of the next word, so we dont get to draw chars in between
                    else
                        areaHit = (x + this.stringWidthLen(str, start, lastBreak, font, flags)) >= right;	// centered and right aligned texts

                    if (areaHit || letter == 0 || letter == '~')	// so, the whole word is tested anyway.
                    {
                        // A first word wider than the box has no earlier break, so lineBreak takes
                        // the whole word; it is drawn past the right edge and cut only by the
                        // clip. Text that fits up to '~' or the end is also taken whole.
                        if (lineBreak == 0 || ((letter == 0 || letter == '~') && (!areaHit)))	// and if it reaches the area...
                            lineBreak = lastBreak;	// lastBreak is not ignored anymore because a test to linebreak = 0 that sets it with the linebreak char position
                        // Only lines that overlap the box vertically are drawn. Lines above top
                        // are skipped but still advance posY.
                        if (posY < bottom && posY + fontHeight[font] >= top && lastBreak != 0)	// tested o check if its inside the texting area
                        {
                            if ((flags & RE_DRAWTEXT_NOTDRAW) == 0)
                                drawStringLen(str, start, lineBreak, x, posY, font, flags);	// vertical aligned text and clipping still not supported..
                        }
                        else if (posY >= bottom && (flags & RE_DRAWTEXT_NOOVER) != 0)	// this aborts the rendering if flag is set and text goes beyond area limit
                        {
                            break;
                        }
                        posY += fontHeight[font] + 1;
                        start += lineBreak + 1;
                        lastBreak -= lineBreak + 1;
                        j -= lineBreak + 1;
                        lineBreak = lastBreak;
                        // At '~' or the end of the text, the words after the last wrapped break
                        // form a line of their own and are emitted here.
                        if (letter == '~' || letter == 0)
                        {
                            if (lastBreak > 0)
                            {
                                if (posY < bottom && posY + fontHeight[font] >= top)
                                {
                                    if ((flags & RE_DRAWTEXT_NOTDRAW) == 0)
                                        drawStringLen(str, start, lastBreak, x, posY, font, flags);
                                }
                                start += lastBreak + 1;
                                j -= lastBreak + 1;
                                lineBreak = 0;
                                lastBreak = 0;
                                posY += fontHeight[font] + 1;
                            }
                        }
                        // After '~', scanning continues on the next line; the end of the text
                        // stops the loop.
                        if (letter != 0)
                            continue;
                        break;
                    }
                    else
                    {
                        lineBreak = lastBreak;
                    }

                }
            }

            this.setClip(tmpClipX, tmpClipY, tmpClipWidth, tmpClipHeight);
            return posY - y;
        }
        /// <summary>
        /// Tests for a file by opening it for reading, so any failure to open reports false, not
        /// just a missing file.
        /// </summary>
        private bool recordExist(string recordName)
        {
            FileStream file = null;

            try
            {
                file = new FileStream(this.applicationDirectory + recordName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                return false;
            }

            file.Close();
            return true;
        }

        /// <summary>
        /// Writes every element of data one byte at a time. FileMode.Create replaces any existing
        /// file. Any exception returns false, and the finally block closes the stream.
        /// </summary>
        private bool saveData(string recordName, sbyte[] data, int length)
        {
            FileStream file = null;
            try
            {
                file = new FileStream(this.applicationDirectory + recordName, FileMode.Create, FileAccess.ReadWrite);
                for (int i = 0; i < data.Length; i++)
                {
                    file.WriteByte((byte)data[i]);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file into the start of data. A missing file returns false without
        /// touching data. A file longer than data throws inside the try, so the method returns
        /// false with data partly filled.
        /// </summary>
        private bool loadData(string recordName, sbyte[] data, int expectedSize)
        {
            FileStream file = null;

            if (!File.Exists(this.applicationDirectory + recordName))
            {
                return false;
            }

            try
            {
                file = new FileStream(this.applicationDirectory + recordName, FileMode.Open, FileAccess.ReadWrite);
                for (int i = 0; i < file.Length; i++)
                {
                    data[i] = (sbyte)file.ReadByte();
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }


            return true;
        }

        /// <summary>
        /// Copies a file byte by byte, replacing fileDst. A missing or unopenable source returns
        /// false. Only the opening of the source is inside the try; the destination is created
        /// after it.
        /// </summary>
        private bool copyRecord(string fileSrc, string fileDst, int size)
        {
            FileStream fileS = null;
            FileStream fileD = null;

            try
            {
                if (!File.Exists(this.applicationDirectory + fileSrc))
                {
                    return false;
                }

                fileS = new FileStream(this.applicationDirectory + fileSrc, FileMode.Open, FileAccess.ReadWrite);
            }
            catch (Exception ex)
            {
                return false;
            }
            
            
            fileD = new FileStream(this.applicationDirectory + fileDst, FileMode.Create, FileAccess.ReadWrite);
            for (int i = 0; i < fileS.Length; i++)
            {
                fileD.WriteByte((byte)fileS.ReadByte());
            }


            fileS.Close();
            fileD.Close();
            return true;
        }

        /// <summary>
        /// Starts a music track unless mediaState is 1, option 0 of menu BASE_MENUS+1 is nonzero,
        /// or the same track is already pending. The old track is stopped first, and the index is
        /// held in nextMedia while starting. On success the index moves to curMedia and the volume
        /// is applied. A failure resets both markers through clearMedia.
        /// </summary>
        private void playMedia(sbyte soundIndex)
        {
            if (mediaState == 1) return;
            if (menus[BASE_MENUS+1].options[0].curValue != 0) return;
            if (nextMedia == soundIndex) return;

            this.clearMedia();

            nextMedia = soundIndex;

            int newVolume = this.MIDIVOLUME();

            try
            {
                if (sound == null)
                {
                    sound = new Sound();
                }

                sound.Play(this.applicationDirectory + MIDIS[soundIndex]);
                curMedia = nextMedia;
                nextMedia = MEDIA_NONE;
                this.setMediaVolume(newVolume);
            }
            catch (Exception ex)
            {
                this.clearMedia();
            }
        }

        /// <summary>
        /// Resets both track markers before stopping, so isMediaPlaying reports silence even when
        /// no Sound object exists. Exceptions from Stop are swallowed.
        /// </summary>
        private void clearMedia()
        {
            curMedia = MEDIA_NONE;
            nextMedia = MEDIA_NONE;

            if (sound == null) return;

            try
            {
                if (sound != null)
                {
                    sound.Stop();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Applies a volume only when mediaState is MEDIA_READY, clamped to 0..MIDIVOLUME(). With
        /// the menu volume at 2 the ceiling is 128, so a request of 200 plays at 128 and a request
        /// of -5 plays at 0.
        /// </summary>
        private void setMediaVolume(int newVolume)
        {
            if (mediaState != MEDIA_READY) return;

            if (sound == null)
            {
                sound = new Sound();
            }

            mediaVolume = newVolume;

            mediaVolume = max(mediaVolume, 0);
            mediaVolume = min(mediaVolume, this.MIDIVOLUME());
            sound.setVolume((uint)mediaVolume);
        }

        /// <summary>
        /// Given MEDIA_NONE, this asks whether nothing is current or pending. Given any other
        /// index, it returns true when that index is current or pending.
        /// </summary>
        private bool isMediaPlaying(int soundIndex)
        {
            if (soundIndex == MEDIA_NONE)
            {
                if (curMedia != MEDIA_NONE)
                {
                    return false;
                }
                if (nextMedia != MEDIA_NONE)
                {
                    return false;
                }

                return true;
            }

            if (curMedia == soundIndex)
            {
                return true;
            }
            if (nextMedia == soundIndex)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records a track to start later and stops the current one; resumeMedia starts the queued
        /// track on a later call. A track that is already current or pending is left alone.
        /// </summary>
        private void queueMedia(sbyte soundIndex)
        {
            if (isMediaPlaying(soundIndex))
            {
                return;
            }
            this.queuedMedia = soundIndex;
            this.clearMedia();
        }

        /// <summary>
        /// Remembers what should be heard, preferring the current track, then a pending one, then a
        /// queued one, and then stops playback. queuedMedia itself is kept.
        /// </summary>
        private void pauseMedia()
        {
            if (this.curMedia != MEDIA_NONE)
            {
                this.pausedMedia = this.curMedia;
            }
            else if (this.nextMedia != MEDIA_NONE)
            {
                this.pausedMedia = this.nextMedia;
            }
            else if (this.queuedMedia != MEDIA_NONE)
            {
                this.pausedMedia = this.queuedMedia;
            }
            else
            {
                this.pausedMedia = MEDIA_NONE;
            }

            this.clearMedia();
        }

        /// <summary>
        /// Restarts music in priority order: paused, then queued, then pending. The paused or
        /// queued marker that was used is cleared.
        /// </summary>
        private void resumeMedia()
        {
            if (this.pausedMedia != MEDIA_NONE)
            {
                this.playMedia(this.pausedMedia);
                this.pausedMedia = MEDIA_NONE;
            }
            else if (this.queuedMedia != MEDIA_NONE)
            {
                this.playMedia(this.queuedMedia);
                this.queuedMedia = MEDIA_NONE;
            }
            else if (this.nextMedia != MEDIA_NONE)
            {
                this.playMedia(this.nextMedia);
            }
        }

        /// <summary>
        /// Reconciles music with the game state on each call. Music stops while paused or at
        /// RE_LOOP_END, and one call is skipped when ignoreMediaStatus is set. Otherwise any paused
        /// or queued track resumes. If it is still silent and music is on, a track is chosen from
        /// curLoop, curLevel and the state flags. A pending-only track is left to finish starting.
        /// Otherwise music stops when switched off, or the menu volume is reapplied.
        /// </summary>
        private void checkMediaState()
        {
            if (mediaState == MEDIA_UNKNOWN) return;

            if (paused || curLoop == RE_LOOP_END)
            {
                clearMedia();
                return;
            }

            if (ignoreMediaStatus)
            {
                ignoreMediaStatus = false;
                return;
            }

            this.resumeMedia();

            // The first matching case wins: the title loop, then two intro cases that choose
            // MEDIA_DOGS, then a battle state, and MEDIA_INTRO otherwise.
            if (isMediaPlaying(MEDIA_NONE))
            {
                if (menus[BASE_MENUS+1].options[0].curValue == 0)
                {
                    if (curLoop == RE_LOOP_TITLE)
                    {
                        this.playMedia(MEDIA_STREETS);
                    }
                    else if (curLoop == RE_LOOP_INTRO && curLevel == 0 && runMode)
                    {
                        this.playMedia(MEDIA_DOGS);
                    }
                    else if (curLoop == RE_LOOP_INTRO && curLevel == 3 && specialEventStatus == 3)
                    {
                        this.playMedia(MEDIA_DOGS);
                    }
                    else if (curLoop == RE_LOOP_INTRO && ((gameState & GAMESTATE_BATTLE)!=0))
                    {
                        this.playMedia(MEDIA_BOSS1);
                    }
                    else
                    {
                        this.playMedia(MEDIA_INTRO);
                    }
                }
                return;
            }
            else if (curMedia == MEDIA_NONE)
            {
                return;
            }

            if (menus[BASE_MENUS+1].options[0].curValue != 0)
            {
                this.clearMedia();
                return;
            }

            this.setMediaVolume(this.MIDIVOLUME());
        }

        /// <summary>
        /// Serializes the current level into fileData and writes it to the level's autosave file or
        /// regular file. The layout, which the loader reads in the same order, is: 7 bytes per unit
        /// slot from 1 to TOTAL_UNITS-1; then, per object, a visible flag followed by one flag per
        /// doodad; then one used flag per event. The whole fileData buffer is written, so bytes
        /// past this layout keep their earlier contents.
        /// </summary>
        private bool saveResidentEvilLevelData(bool autoSave)
        {
            string filename;
            if (autoSave)
            {
                filename = FD_FILENAME_AUTOSAVE[curLevel];
            }
            else
            {
                filename = FD_FILENAME_LEVEL[curLevel];
            }

            int data = 0;


            // Slot 0 is not stored. Every other slot takes 7 bytes whether or not it is in use, so
            // positions stay fixed.
            for (int i = 1; i < TOTAL_UNITS; i++)
            {
                fileData[data++] = (unitList[i].inUse) ? (sbyte)1 : (sbyte)0;
                fileData[data++] = unitList[i].type;
                fileData[data++] = unitList[i].tileX;
                fileData[data++] = unitList[i].tileY;
                fileData[data++] = unitList[i].dir;
                fileData[data++] = unitList[i].anim;
                fileData[data++] = unitList[i].curHealth;
            }

            for (int i = 0; i < numObjects; i++)
            {
                fileData[data++] = (objectList[i].visible) ? (sbyte)1 : (sbyte)0;
                for (int j = 0; j < objectList[i].numDoodads; j++)
                {
                    fileData[data++] = (objectList[i].doodads[j].visible) ? (sbyte)1 : (sbyte)0;
                }
            }

            for (int i = 0; i < numEvents; i++)
            {
                fileData[data++] = (events[i].used) ? (sbyte)1 : (sbyte)0;
            }

            return this.saveData(filename, fileData, FD_MAXSIZE);
        }

        /// <summary>
        /// Restores a level from its autosave file or regular file. When the file cannot be read,
        /// the current in-memory state is saved under that name instead, and that result is
        /// returned. numObjects, the doodad counts and numEvents must match those used when saving,
        /// because the layout stores no counts.
        /// </summary>
        private bool loadResidentEvilLevelData(bool autoSave)
        {
            Unit auxUnit;

            string filename;
            if (autoSave)
            {
                filename = FD_FILENAME_AUTOSAVE[curLevel];
            }
            else
            {
                filename = FD_FILENAME_LEVEL[curLevel];
            }

            if (!this.loadData(filename, fileData, FD_MAXSIZE))
            {
                return this.saveResidentEvilLevelData(autoSave);
            }

            int data = 0;

            for (int i = 1; i < TOTAL_UNITS; i++)
            {
                if (fileData[data] != 0)
                {
                    // Slots marked in use are rebuilt through initUnit from type, tile and
                    // direction, then given the saved animation. Health is passed as the
                    // difference from maxHealth; a saved 30 with a max of 100 passes -70.
                    auxUnit = initUnit(fileData[data + 1], fileData[data + 2], fileData[data + 3], fileData[data + 4]);
                    setAnim(auxUnit, fileData[data + 5]);
                    adjustHealth(auxUnit, fileData[data + 6] - auxUnit.maxHealth);
                }
                // Slots not marked in use are skipped but still consume 7 bytes.
                data += 7;
            }

            for (int i = 0; i < numObjects; i++)
            {
                objectList[i].visible = !(fileData[data++] == 0);
                for (int j = 0; j < objectList[i].numDoodads; j++)
                {
                    objectList[i].doodads[j].visible = !(fileData[data++] == 0);
                }
            }

            for (int i = 0; i < numEvents; i++)
            {
                events[i].used = !(fileData[data++] == 0);
            }

            return true;
        }

        /// <summary>
        /// Writes the global game state, then updates each other level's regular file from its
        /// autosave, then saves the current level. The game layout is: level; nastyWallSolution
        /// flag; one auto-load flag per level; the gem and pool-ball arrays; the player unit's
        /// type, tile, direction, animation and health; current item, held count and current
        /// weapon; one acquired flag per item; and the ammo counts.
        /// </summary>
        private bool saveResidentEvilData()
        {
            int data = 0;

            fileData[data++] = (sbyte)curLevel;
            fileData[data++] = (nastyWallSolution) ? (sbyte)1 : (sbyte)0;

            for (int i = 0; i < TOTAL_LEVELS; i++)
            {
                fileData[data++] = (autoLoadLevel[i]) ? (sbyte)1 : (sbyte)0;
            }

            for (int i = 0; i < MAX_GEMS; i++)
            {
                fileData[data++] = chairGems[i];
            }

            for (int i = 0; i < TOTAL_POOLBALLS; i++)
            {
                fileData[data++] = poolBalls[i];
            }

            fileData[data++] = player.unit.type;
            fileData[data++] = player.unit.tileX;
            fileData[data++] = player.unit.tileY;
            fileData[data++] = player.unit.dir;
            fileData[data++] = player.unit.anim;
            fileData[data++] = player.unit.curHealth;

            fileData[data++] = player.curItem;
            fileData[data++] = player.numHeldItems;
            fileData[data++] = player.curWeapon;

            for (int i = 0; i < player.numItems; i++)
            {
                fileData[data++] = (player.items[i].acquired) ? (sbyte)1 : (sbyte)0;
            }

            for (int i = 0; i < TOTAL_AMMO_TYPES; i++)
            {
                fileData[data++] = player.ammo[i];
            }

            // The global data must be written before saveResidentEvilLevelData, which refills the
            // same fileData buffer.
            if (!this.saveData(FD_FILENAME_GAMEDATA, fileData, FD_MAXSIZE))
            {
                return false;
            }

            // copyRecord's result is ignored. A level without an autosave returns false before its
            // destination is created, so that level keeps its old regular file.
            for (int i = 0; i < TOTAL_LEVELS; i++)
            {
                if (i != curLevel)
                {
                    this.copyRecord(FD_FILENAME_AUTOSAVE[i], FD_FILENAME_LEVEL[i], FD_MAXSIZE);
                }
            }

            return saveResidentEvilLevelData(false);
        }

        
    }
}
