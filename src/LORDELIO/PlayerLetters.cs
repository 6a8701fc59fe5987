/*
 * Holds one player's hand of up to seven letter tiles shown as HUD sprites, with a highlight
 * cursor moving over them and per-tile selection. Letters fill slots from index 0 upward and
 * lastVisible marks the last filled slot, with -1 for an empty hand; PickUpLetter appends, while
 * DiscardLetters and SubmitWord remove tiles and slide the rest down so filled slots stay
 * contiguous. SubmitWord treats slots 0 through the highlight as the word, checks it with Spelling
 * and scores it with GetWordScore. AI plays a hand by asking Spelling for a target word, cycling
 * and moving the highlight toward it and returning true once a call to SubmitWord would send that
 * word. needsTargetCheck and targetLength, cleared by every pickup, discard or submit, make AI
 * look for a fresh target.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics;

namespace LORDELIO
{
    public class PlayerLetters : PositionedObject
    {
        public double lastTimeMoved;

        /// <summary>
        /// The seven tile sprites; LetterNumbers holds each slot's texture index and Selected its
        /// selection flag, all indexed by slot.
        /// </summary>
        Sprite[] Letters;
        int[] LetterNumbers;
        bool[] Selected;
        /// <summary>
        /// Slot the cursor is on; methods keep it within 0 to lastVisible, and SubmitWord takes
        /// slots 0 through this index as the word.
        /// </summary>
        int highlight;
        Sprite highlighter;

        int owner = -1, lastVisible = -1;
        int lastLength;
        /// <summary>
        /// Starting at -100 makes TimeSinceLastWord read at least 100 seconds before any word has
        /// been sent.
        /// </summary>
        double lastTimeSubmitted = -100, previousTimeSubmitted;
        /// <summary>
        /// Set whenever the hand changes so AI runs one Spelling.GetWord lookup, then cleared until
        /// the next change.
        /// </summary>
        bool needsTargetCheck = true;
        char[] word;
        char[] target;
        int targetLength;
        double lastChecked;

        public int LastWordLength
        {
            get { return lastLength; }
        }
        public double TimeSinceLastWord
        {
            get { return TimeManager.CurrentTime - lastTimeSubmitted; }
        }
        public char[] LastWord
        {
            get { return word; }
        }

        //init
        public PlayerLetters(int p, PositionedObject attachTo, Layer layer)
        {
            // Tiles are attached to this object and this object to attachTo, so the row follows
            // the given object.
            Position = attachTo.Position;
            owner = p;

            Letters = new Sprite[7];
            LetterNumbers = new int[7];
            Selected = new bool[7];
            target = new char[7];
            word = null;

            for (int i = 0; i < 7; ++i)
            {
                target[i] = 'a';
                // 97 is the code of 'a', the placeholder image until a tile is picked up.
                LetterNumbers[i] = 97;
                Letters[i] = SpriteManager.AddSprite(LetterModels.AsciiTexture[LetterNumbers[i]], layer);

                Letters[i].ScaleX = Letters[i].ScaleY = 0.3f;
                // Tiles sit 3.2 units apart from x = -3.8, so slot 6 is at 15.4, all multiplied by
                // HUD.scale.
                Letters[i].Position = new Microsoft.Xna.Framework.Vector3(-3.8f + i * 3.2f, -7, 0) * HUD.scale;
                Letters[i].AttachTo(this, true);

                Letters[i].Visible = false;
                Selected[i] = false;
            }
            highlighter = SpriteManager.AddSprite(HUD.letterOutline, layer);
            highlighter.AttachTo(this, true);
            highlighter.Visible = false;

            AttachTo(attachTo, true);
        }
        /// <summary>
        /// Reuses seven existing sprites named letters1 to letters7 from the HUD scene instead of
        /// creating new ones; this constructor leaves target null, which AI only reads after a
        /// lookup has replaced it.
        /// </summary>
        public PlayerLetters(int p, Scene hud)
        {
            owner = p;
            Position = hud.Sprites.FindByName("background").Position;

            Letters = new Sprite[7];
            LetterNumbers = new int[7];
            Selected = new bool[7];
            for (int i = 0; i < 7; ++i)
            {
                LetterNumbers[i] = 97;
                Letters[i] = hud.Sprites.FindByName("letters" + (i + 1));
                Letters[i].Visible = false;
                Selected[i] = false;
            }
            // The highlighter copies letters1's sprite and size, gets the outline texture and is
            // tinted with the owner's color through Modulate2X.
            highlighter = hud.Sprites.FindByName("letters1").Clone<Sprite>();
            highlighter.Texture = HUD.letterOutline;
            highlighter.ScaleX = hud.Sprites.FindByName("letters1").ScaleX;
            highlighter.ScaleY = hud.Sprites.FindByName("letters1").ScaleY;
            highlighter.ColorOperation = FlatRedBall.Graphics.ColorOperation.Modulate2X;
            highlighter.Red = GameData.Player[p].color.R;
            highlighter.Green = GameData.Player[p].color.G;
            highlighter.Blue = GameData.Player[p].color.B;
            highlighter.Visible = false;
            hud.Sprites.Add(highlighter);
            SpriteManager.AddToLayer(highlighter, SpriteManager.Cameras[1].Layer);
        }

        //	Letter Methods
        public bool PickUpLetter(int charNum)
        {
            // The hand is full once slot 6 shows, because slots fill from 0 with no gaps; a full
            // hand returns false and changes nothing.
            if (!Letters[6].Visible)//picked up letter
            {
                // The new letter goes into the slot just after the last filled one.
                ++lastVisible;

                LetterNumbers[lastVisible] = charNum;
                Letters[lastVisible].Texture = LetterModels.AsciiTexture[LetterNumbers[lastVisible]];

                // 24 with a 0.2 tilt is the unselected look; selected tiles use 30 and no tilt
                // throughout this class.
                Letters[lastVisible].ScaleX = Letters[lastVisible].ScaleY = 24;
                
                Letters[lastVisible].RelativeRotationZ = .2f;
                Letters[lastVisible].Visible = true;
                Selected[lastVisible] = false;

                highlighter.Visible = true;
                // Pulls the cursor back into range when it has gone negative.
                if (highlight < 0)
                    highlight = 0;
                highlighter.RelativePosition = Letters[highlight].RelativePosition;
                needsTargetCheck = true;

                // Tutorial prompts fire only for player 0: one at the second letter held, another
                // once three or more letters can form a word Spelling.GetWord finds.
                if (Tutorial.IsTutorial && owner == 0)
                {
                    if (lastVisible == 1)
                    {
                        if (!Tutorial.shown[(int)TutorialPage.Player_HUD1])
                            Tutorial.needToShow.Add(TutorialPage.Player_HUD1);
                    }
                    else if (lastVisible > 1 && !Tutorial.shown[(int)TutorialPage.SpellingWords])
                    {
                        // This local array hides the word field, so LastWord is left untouched.
                        char[] word = new char[lastVisible + 1];
                        for (int i = 0; i <= lastVisible; ++i)
                            word[i] = (char)LetterNumbers[i];
                        if (Spelling.GetWord(word) != null)
                            Tutorial.needToShow.Add(TutorialPage.SpellingWords);
                    }
                }
                return true;
            }
            else//didn't pick up letter
            {
                return false;
            }
        }
        /// <summary>
        /// Moves the cursor with wraparound over the filled slots: with lastVisible 3, stepping +1
        /// from 3 goes to 0 and -1 from 0 goes to 3. The sprite is moved only for a real step while
        /// the highlighter shows.
        /// </summary>
        public void MoveHighlight(int moved)
        {
            highlight += moved;
            if (highlight > lastVisible)
                highlight = 0;
            if (highlight < 0)
                highlight = lastVisible;

            if (moved != 0 && highlighter.Visible)
                highlighter.RelativePosition = Letters[highlight].RelativePosition;
        }
        public void ToggleSelected()
        {
            // Toggles only a filled slot under the cursor; an empty hand does nothing.
            if (highlight >= 0 && highlight <= 6 && Letters[highlight].Visible)
            {
                Selected[highlight] = !Selected[highlight];
                if (Selected[highlight])
                {
                    Letters[highlight].ScaleX = Letters[highlight].ScaleY = 30;
                    Letters[highlight].RelativeRotationZ = 0;
                }
                else
                {
                    Letters[highlight].ScaleX = Letters[highlight].ScaleY = 24;
                    Letters[highlight].RelativeRotationZ = .2f;
                }
            }
        }
        /// <summary>
        /// Rotates the letters of the unselected, filled slots from the cursor onward by one place.
        /// Forward with x, y, z in slots 2, 3, 4 and the cursor on 2 gives y, z, x, bringing the
        /// next letter under the cursor; backward walks from slot 6 down and gives z, x, y.
        /// Selected tiles stay put, and nothing happens with fewer than two candidates or while the
        /// highlighter is hidden.
        /// </summary>
        public void CycleLetters(bool forward)
        {
            const int size = 7;
            if (highlighter.Visible)
            {
                List<int> toCycle = new List<int>();
                if (forward)
                {
                    if (highlight == -1)
                        highlight = 0;
                    for (int i = highlight; i <= size - 1; ++i)
                    {
                        if (!Selected[i] && Letters[i].Visible)
                            toCycle.Add(i);
                    }
                }
                else
                {
                    if (highlight == -1)
                        highlight = 0;
                    for (int i = 6; i >= highlight; --i)
                    {
                        if (!Selected[i] && Letters[i].Visible)
                            toCycle.Add(i);
                    }
                }
                // Since only unselected slots were collected, the copied selection flags stay
                // false and each cycled tile gets the unselected look.
                if (toCycle.Count > 1)
                {
                    int firstNum = LetterNumbers[toCycle[0]];
                    var select = Selected[toCycle[0]];
                    for (int i = 0; i < toCycle.Count; ++i)
                    {
                        if (i == toCycle.Count - 1)
                        {
                            LetterNumbers[toCycle[i]] = firstNum;
                            Selected[toCycle[i]] = select;
                        }
                        else
                        {
                            LetterNumbers[toCycle[i]] = LetterNumbers[toCycle[i + 1]];
                            Selected[toCycle[i]] = Selected[toCycle[i + 1]];
                        }

                        Letters[toCycle[i]].Texture = LetterModels.AsciiTexture[LetterNumbers[toCycle[i]]];
                        Letters[toCycle[i]].Visible = true;
                        if (Selected[toCycle[i]])
                        {
                            Letters[toCycle[i]].ScaleX = Letters[toCycle[i]].ScaleY = 30;
                            Letters[toCycle[i]].RelativeRotationZ = 0;
                        }
                        else
                        {
                            Letters[toCycle[i]].ScaleX = Letters[toCycle[i]].ScaleY = 24;
                            Letters[toCycle[i]].RelativeRotationZ = .2f;
                        }
                    }
                }
            }
        }
        //-1 = all
        //0 = selected
        //1 = highlight
        public void DiscardLetters(int removalType)
        {
            // removalType 1 drops the highlighted tile, -1 drops all, any other value drops the
            // selected tiles; the hand is then compacted.
            if (removalType == 1)
            {
                if (highlight >= 0 && Letters[highlight].Visible)
                {
                    Selected[highlight] = false;
                    Letters[highlight].Visible = false;
                }
            }
            else if (removalType == -1)
            {
                for (int i = 0; i <= 6; ++i)
                {
                    Selected[i] = false;
                    Letters[i].Visible = false;
                }
            }
            else
            {
                for (int i = 0; i <= 6; ++i)
                {
                    if (Selected[i])
                    {
                        Selected[i] = false;
                        Letters[i].Visible = false;
                    }
                }
            }
            // lastVisible is rebuilt by the compaction below, and resetting targetLength and
            // needsTargetCheck makes AI choose a new target for the changed hand.
            lastVisible = -1;
            targetLength = 0;
            needsTargetCheck = true;

            #region reorganize used letters
            // Each empty slot takes the next filled slot above it, which is then emptied; with
            // filled slots 0, 2 and 3, slot 2 moves to 1, then 3 moves to 2, ending with
            // lastVisible 2.
            for (int i = 0; i <= 6; ++i)
            {
                if (!Letters[i].Visible)//needs to be reorg
                {
                    for (int k = i + 1; k <= 6; ++k)
                    {
                        if (Letters[k].Visible)
                        {
                            LetterNumbers[i] = LetterNumbers[k];
                            Selected[i] = Selected[k];
                            Letters[i].Texture = LetterModels.AsciiTexture[LetterNumbers[i]];
                            Letters[i].Visible = true;
                            if (Selected[i])
                            {
                                Letters[i].ScaleX = Letters[i].ScaleY = 30;
                                Letters[i].RelativeRotationZ = 0;
                            }
                            else
                            {
                                Letters[i].ScaleX = Letters[i].ScaleY = 24;
                                Letters[i].RelativeRotationZ = .2f;
                            }

                            if (lastVisible < i && Letters[i].Visible)
                                lastVisible = i;

                            Selected[k] = false;
                            Letters[k].Visible = false;
                            break;
                        }
                    }
                }
                else if (lastVisible < i && Letters[i].Visible)
                    lastVisible = i;
            }

            // With the hand empty the highlighter hides on slot 0; otherwise the cursor moves to
            // the last letter.
            if (lastVisible < 0)
            {
                highlight = 0;
                highlighter.RelativePosition = Letters[0].RelativePosition;
                highlighter.Visible = false;
            }
            else
            {
                highlight = lastVisible;
                highlighter.RelativePosition = Letters[highlight].RelativePosition;
            }
            #endregion
        }
        /// <summary>
        /// Returns 0 and changes no tiles when fewer than three letters lie from slot 0 to the
        /// cursor, -1 when those letters are not a word, and otherwise the word's score after
        /// removing its tiles.
        /// </summary>
        public int SubmitWord()
        {
            targetLength = 0;
            needsTargetCheck = true;
            // highlight is kept at or below lastVisible, so highlight of at least 2 means at least
            // three filled slots for the word.
            if (highlight >= 2 && lastVisible >= 2)
            {
                word = new char[highlight + 1];
                for (int i = 0; i <= highlight; ++i)
                {
                    word[i] = (char)LetterNumbers[i];
                }
                // The SubmitWord tutorial page is queued on any try of three or more letters,
                // whether or not it is a word.
                if (Tutorial.IsTutorial && owner == 0 && !Tutorial.shown[(int)TutorialPage.SubmitWord])
                    Tutorial.needToShow.Add(TutorialPage.SubmitWord);

                if (Spelling.IsWord(word))
                {
                    #region reorg
                    int oldVisible = lastVisible;
                    lastVisible = -1;
                    for (int i = 0; i <= highlight; ++i)
                    {
                        Selected[i] = false;
                        Letters[i].Visible = false;
                    }

                    if (highlight < 6)
                    {
                        // Tiles after the word slide to the front: with five tiles and the cursor
                        // on 2, slots 3 and 4 move to 0 and 1, leaving lastVisible and the cursor
                        // at 1. When the cursor is on 6 there is nothing to move.
                        for (int i = highlight + 1; i <= oldVisible; ++i)
                        {
                            int index = i - (highlight + 1);
                            LetterNumbers[index] = LetterNumbers[i];
                            Selected[index] = Selected[i];
                            Letters[index].Texture = LetterModels.AsciiTexture[LetterNumbers[index]];
                            Letters[index].Visible = true;
                            if (Selected[index])
                            {
                                Letters[index].ScaleX = Letters[index].ScaleY = 30;
                                Letters[index].RelativeRotationZ = 0;
                            }
                            else
                            {
                                Letters[index].ScaleX = Letters[index].ScaleY = 24;
                                Letters[index].RelativeRotationZ = .2f;
                            }
                            if (lastVisible < index && Letters[index].Visible)
                                lastVisible = index;

                            Selected[i] = false;
                            Letters[i].Visible = false;
                        }
                    }

                    if (lastVisible < 0)
                    {
                        highlight = 0;
                        highlighter.RelativePosition = Letters[0].RelativePosition;
                        highlighter.Visible = false;
                    }
                    else
                    {
                        highlight = lastVisible;
                        highlighter.RelativePosition = Letters[highlight].RelativePosition;
                    }
                    #endregion

                    // LastWordLength and LastWord describe only the most recent accepted word; a
                    // rejected word resets LastWord to null.
                    lastLength = word.Length;

                    // The old submit time is kept in previousTimeSubmitted before
                    // TimeSinceLastWord restarts from now.
                    previousTimeSubmitted = lastTimeSubmitted;
                    lastTimeSubmitted = TimeManager.CurrentTime;

                    return GetWordScore(word);
                }
                else
                {
                    word = null;
                    return -1;
                }
            }
            else
                return 0;
        }
        /// <summary>
        /// Makes one move per call toward a target word and returns true when the letters in slots
        /// 0 through the cursor spell it, so the caller can then call SubmitWord. It needs at least
        /// three letters.
        /// </summary>
        public bool AI()
        {
            lastTimeMoved = TimeManager.CurrentTime;

            if (lastVisible >= 2)
            {
                if (targetLength == 0)
                {
                    if (needsTargetCheck)
                    {
                        // This local array hides the word field, so LastWord is untouched.
                        char[] word = new char[lastVisible + 1];
                        for (int i = 0; i <= lastVisible; ++i)
                            word[i] = (char)LetterNumbers[i];
                        // A null result leaves targetLength at 0, and no new lookup happens until
                        // the hand changes and sets needsTargetCheck again.
                        target = Spelling.GetWord(word);
                        needsTargetCheck = false;

                        if (target != null)
                            targetLength = target.Length;
                    }
                }

                if (targetLength > 0)
                {
                    int correct = 0;

                    // Letters are matched from slot 0: at the first wrong slot the AI cycles
                    // forward if the cursor is there, bringing a new letter in, or otherwise steps
                    // the cursor back by one, wrapping from 0 to the last tile, until it reaches
                    // that slot.
                    for (int i = 0; i < target.Length; ++i)
                    {
                        if (LetterNumbers[i] == target[i])
                        {
                            ++correct;
                        }
                        else if(highlight == i)
                        {
                            CycleLetters(true);
                            break;
                        }
                        else
                        {
                            MoveHighlight(-1);
                            break;
                        }
                    }
                    // Once every target letter is in place, the cursor is stepped back one slot
                    // per call until it sits on the word's last letter; with a three-letter target
                    // and the cursor on 4, this takes two calls.
                    if (correct == target.Length)
                    {
                        if (highlight == target.Length - 1)
                        {
                            return true;
                        }
                        else
                            MoveHighlight(-1);
                    }
                }
                else if (lastVisible >= 6)
                {
                    // With no target and a full hand, the highlighted tile is thrown away to make
                    // room.
                    DiscardLetters(1);
                }
            }
            return false;
        }

        /// <summary>
        /// One point per letter, plus 1 for c, d, f, l, m and y, 2 for b, g, p and w, 3 for k, v
        /// and x, and 4 for q, z and j, plus 5 for each letter beyond three. For example, "cab"
        /// scores 2 + 1 + 3 = 6, and "quiz" scores 5 + 1 + 1 + 5 + 5 = 17.
        /// </summary>
        public int GetWordScore(char[] word)
        {
            int score = 0;
            for (int i = 0; i < word.Length; ++i)
            {
                ++score;
                switch (word[i])
                {
                    case 'c':
                    case 'd':
                    case 'f':
                    case 'l':
                    case 'm':
                    case 'y':
                        score += 1;
                        break;
                    case 'b':
                    case 'g':
                    case 'p':
                    case 'w':
                        score += 2;
                        break;
                    case 'k':
                    case 'v':
                    case 'x':
                        score += 3;
                        break;
                    case 'q':
                    case 'z':
                    case 'j':
                        score += 4;
                        break;
                }
            }
            // Words shorter than three letters would lose points here; SubmitWord only scores
            // words of three letters or more.
            score += (word.Length - 3) * 5;
            return score;
        }
    }
}
