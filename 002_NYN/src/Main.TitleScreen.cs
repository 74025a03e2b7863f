/*
 * Detects the end of a round in the card game, chooses card sprite rectangles and tints, draws the
 * title screen, and handles title and main-menu input, with helpers that count local players and
 * guests. CheckForWinner first counts eliminated players, then tests each hand entry in
 * Deck.PlayerCardCounts against the end conditions. The first entry that ends the round sets
 * shared flags such as _winnerCCIndex, _ShowTimesUpTexture and _ShowRoundOverTexture, queues a
 * "hide end textures" entry, logs a message and updates stats. On the title side,
 * HandleInput_TitleScreen sets _ShowTitleMenu and _firstPlayerIndex, and HandleInput_MainMenu then
 * acts on _enum_titleMenu. Most methods catch exceptions, log them through Error.Write_Ex and
 * return a default value.
 */
#region Using Statements
using SharedCode;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Collections.Generic;
#endregion


namespace NORBETRO
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Main : GameBase
    {
        #region Methods

        /// <summary>
        /// Returns true only when some hand entry meets an end condition while the pile card is not
        /// a Four and no Two is active. When it returns true, every end-of-round side effect
        /// (flags, stats, records, log lines, queued entries, hand clearing) has already been
        /// applied in the same call. It returns false when _deck is null, when no condition holds,
        /// when the Four/Two check blocks every matching entry, or when an exception is logged.
        /// </summary>
        bool CheckForWinner(GameTime gameTime)
        {
            try
            {
                if (Main._deck != null)
                {
                    // Eliminated totals are gathered once, before the per-hand loop, and every
                    // condition below reuses them. A player on neither Red nor Blue adds to
                    // num_Eliminated only.
                    int num_Eliminated = 0;
                    int num_RedTeamEliminated = 0;
                    int num_BlueTeamEliminated = 0;


                    foreach (Player iPlayer in GetAllPlayers())
                    {
                        if (iPlayer.m_eliminated)
                        {
                            num_Eliminated++;
                            if (iPlayer.m_team == Player.Team.Red)
                                num_RedTeamEliminated++;
                            else if (iPlayer.m_team == Player.Team.Blue)
                                num_BlueTeamEliminated++;
                        }
                    }

                    // Each entry pairs a hand location with its remaining card count. The method
                    // returns from inside this loop, so only the first entry that passes both
                    // checks decides the outcome.
                    foreach (CardCounts ccIter in Deck.PlayerCardCounts)
                    {
                        // The round ends if any of these holds: this hand is empty; a timed round
                        // has reached zero; in an elimination match, everyone is eliminated, or
                        // all but one are and this hand's owner is still in; in a team match,
                        // everyone is eliminated, or a whole Red or Blue team is out and this
                        // hand's owner is still in. Example: with four players in an
                        // EliminationMatch, three eliminated and this location's owner active, the
                        // round ends. The time-up test does not depend on the entry, so the first
                        // entry always matches it.
                        if (ccIter.count <= 0 ||
                            (Main._RoundMinutes > 0 && Main._RoundTimeLeft == 0) ||
                           ((Main._enum_MatchType == MatchType.EliminationMatch ||
                             Main._enum_MatchType == MatchType.HeadsUpEliminationMatch) &&
                             (num_Eliminated == GetAllPlayers().Count ||
                             (num_Eliminated == GetAllPlayers().Count - 1 &&
                              !GetPlayerForLocation(ccIter.location).m_eliminated))) ||
                           (Main._enum_MatchType == MatchType.TeamEliminationMatch &&
                             (num_Eliminated == GetAllPlayers().Count ||
                             ((num_RedTeamEliminated == this.GetAllPlayersForTeam(Player.Team.Red).Count ||
                              num_BlueTeamEliminated == this.GetAllPlayersForTeam(Player.Team.Blue).Count) &&
                               !GetPlayerForLocation(ccIter.location).m_eliminated))))
                        {
                            // While a Four sits on the pile or a Two is still active, the round
                            // cannot end. Nothing is changed for this entry, and the loop moves on
                            // to the next one, which faces the same check.
                            if (Main._deck._cardOnPile.rank != Globals.Rank.Four && Main._deck._numActiveTwos <= 0)
                            {
                                // Only the host of a network session with custom stats closes the
                                // session to players who would join while it is in progress.
                                if (Main._enum_statsType == StatsType.Custom &&
                                    Main._enum_sessionType == SessionType.network &&
                                    Main._networkHelper.NetworkSession.IsHost)
                                {
                                    Main._networkHelper.NetworkSession.AllowJoinInProgress = false;
                                }

                                // The winner index is reset to 0 so the time-up path leaves no
                                // stale winner. The win path below overwrites it. Pending fade
                                // text is discarded so it does not overlap the end-of-round
                                // display.
                                this._winnerCCIndex = 0;
                                Main._fadeTextQueue.Clear();

                                // Time running out takes priority over a hand emptying. When both
                                // are true, the round is reported as time's up and no winner is
                                // credited.
                                if (Main._RoundMinutes > 0 && Main._RoundTimeLeft == 0)
                                {
                                    this._ShowTimesUpTexture = true;

                                    //
                                    // If the current turn does not have any playable cards enabled, draw a card for them before
                                    // ending the round.
                                    //
                                    if (GetPlayableCards(Server._turn).Count <= 0)
                                    {
                                        // The player whose turn it is gets one deck card before
                                        // the round ends, but only if they have no playable cards.
                                        Main._deck.GetNextDeckCard().DrawCard(Server._turn);
                                    }

                                    // Adds the time played in this round to the match total before
                                    // the end message is logged.
                                    this.Increment_TotalMatchTime();

                                    Main._LogTextLines.Add(new LogTextLine(
                                        new LogTextPair("Time's Up!", Color.Orange)));
                                    // The hide entry gets a value of 2 on the seconds interval
                                    // here, against 4 for a won round, so the time-up texture is
                                    // queued to hide sooner.
                                    Main._GameQueues.Add(
                                        new GameQueue("hide end textures", gameTime.TotalGameTime, Shared.Interval.Seconds, 2, 1, null));
                                }
                                else
                                {
                                    // The winning hand's location is turned into a player index,
                                    // and every stats, records and message call below reads that
                                    // index.
                                    this._winnerCCIndex = Globals.GetIndexForLocation(ccIter.location);
                                    this._ShowRoundOverTexture = true;
                                    // m_roundsWon is incremented before the records calls, so
                                    // Records_SetRoundsWon sees a count that includes this round.
                                    GetPlayerForIndex(this._winnerCCIndex).m_roundsWon++;

                                    this.Increment_TotalMatchTime();

                                    this.Records_SetFastestRoundWon(GetPlayerForIndex(this._winnerCCIndex), gameTime);
                                    this.Records_SetRoundsWon(GetPlayerForIndex(this._winnerCCIndex));

                                    GetPlayerForIndex(this._winnerCCIndex).m_matchStats.RoundsWon++;

                                    // Hands are cleared only when the winning hand's owner is not
                                    // eliminated. Each card is moved to the pile and hidden rather
                                    // than deleted.
                                    if (!GetPlayerForLocation(ccIter.location).m_eliminated)
                                    {
                                        if (Main._enum_MatchType == MatchType.EliminationMatch ||
                                            Main._enum_MatchType == MatchType.HeadsUpEliminationMatch)
                                        {
                                            if (num_Eliminated != GetAllPlayers().Count)
                                            {
                                                // Only the winner's own hand is cleared in
                                                // individual elimination matches.
                                                List<Cards> cardsToRemove = this.GetCardsForLocation(ccIter.location);

                                                foreach (Cards card in cardsToRemove)
                                                {
                                                    card.location = Globals.Location.Pile;
                                                    card.visible = false;
                                                }
                                            }
                                        }
                                        else if (Main._enum_MatchType == MatchType.TeamEliminationMatch)
                                        {
                                            // In team matches, the hand of every player on the
                                            // winner's team is cleared, not just the winner's.
                                            foreach (Player iPlayer in
                                                this.GetAllPlayersForTeam(GetPlayerForLocation(ccIter.location).m_team))
                                            {
                                                List<Cards> cardsToRemove = this.GetCardsForLocation(Globals.GetLocationForIndex(iPlayer.m_index));

                                                foreach (Cards card in cardsToRemove)
                                                {
                                                    card.location = Globals.Location.Pile;
                                                    card.visible = false;
                                                }
                                            }
                                        }
                                    }

                                    // The round-over fireworks start here, and the hide entry for
                                    // the round-over texture is queued just after.
                                    this.LaunchFireworks_RoundOver(gameTime);
                                    Main._GameQueues.Add(new GameQueue("hide end textures", gameTime.TotalGameTime, Shared.Interval.Seconds, 4, 1, null));

                                    // Players on a team get the round credited to the team name. A
                                    // player with team None is named individually.
                                    if (GetPlayerForIndex(this._winnerCCIndex).m_team != Player.Team.None)
                                    {
                                        Main._LogTextLines.Add(new LogTextLine(
                                            new LogTextPair(GetPlayerForIndex(this._winnerCCIndex).m_team.ToString() + " team wins the round!", Color.Orange)));
                                    }
                                    else
                                    {
                                        Main._LogTextLines.Add(new LogTextLine(
                                            new LogTextPair(GetPlayerForIndex(this._winnerCCIndex).m_name + " wins the round!", Color.Orange)));
                                    }
                                }

                                // Find out who had their wild mode on so we can update their match stats.
                                foreach (Player player in GetAllPlayers())
                                {
                                    // A player with three or more bonus blocks counts as being in
                                    // wild mode. The Length check keeps m_index - 1 inside
                                    // m_cueFire. For example, player index 2 reads m_cueFire[1],
                                    // and an array of length 1 skips it.
                                    if (player.m_BonusBlocks >= 3 &&
                                        Main._sound.m_cueFire.Length > (player.m_index - 1))
                                    {
                                        if (Main._sound.m_cueFire[player.m_index - 1] != null &&
                                            Main._sound.m_cueFire[player.m_index - 1].IsPlaying)
                                        {
                                            // The player's fire cue is stopped at once, with no
                                            // fade, so it does not keep playing over the
                                            // end-of-round screen.
                                            Main._sound.m_cueFire[player.m_index - 1].Stop(AudioStopOptions.Immediate);
                                        }

                                        // Time since m_wildModeStarted is added to the player's
                                        // TimeOnFire match stat.
                                        player.m_matchStats.TimeOnFire += gameTime.TotalGameTime.Subtract(
                                            player.m_wildModeStarted).Seconds;
                                    }
                                }

                                // Reset the wild mode fire for all players.
                                foreach (Player player in GetAllPlayers())
                                {
                                    // The reset must come after the stats loop above, which reads
                                    // m_BonusBlocks to find who was in wild mode. Reversing the
                                    // two loops would record no fire time.
                                    player.m_BonusBlocks = 0;
                                }

                                // True is returned only after the side effects above have run, so
                                // the caller can treat it as "the round has ended".
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the checks is logged, and the method falls through to
                // return false.
                SharedCode.Error.Write_Ex(e);
            }

            return false;
        }

        /// <summary>
        /// Adds the seconds played in the current round to Server._totalMatchTime. The round length
        /// in seconds is _RoundMinutes * 60. If time remains, only the elapsed part is added;
        /// otherwise the full length is added. Example: 5-minute rounds give 300; with 120 left it
        /// adds 180, and with 0 left it adds 300. An untimed round (_RoundMinutes 0) with no time
        /// left adds 0.
        /// </summary>
        void Increment_TotalMatchTime()
        {
            try
            {
                int currentRoundTime = Main._RoundMinutes * 60;

                if (Main._RoundTimeLeft > 0)
                {
                    Server._totalMatchTime += currentRoundTime - Main._RoundTimeLeft;
                }
                else
                {
                    Server._totalMatchTime += currentRoundTime;
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Chooses the rectangle in the card image sheet for a card. A face-down card, a suit or
        /// rank with no case, or an exception all fall through to the Back rectangle. Jokers are
        /// matched before ordinary cards.
        /// </summary>
        Rectangle GetSourceRect(Cards card)
        {
            try
            {
                if (card.faceUp)
                {
                    //
                    // Get rank/suit for face up cards
                    //
                    if (card.rank == Globals.Rank.Joker)
                    {
                        // A Joker with a *_Center suit is drawn with that suit's plain image. A
                        // Joker with any other suit uses the Joker image.
                        switch (card.suit)
                        {
                            case Globals.Suit.Clubs_Center:
                                return ImageRectangles.Cards.Clubs;
                            case Globals.Suit.Diamonds_Center:
                                return ImageRectangles.Cards.Diamonds;
                            case Globals.Suit.Hearts_Center:
                                return ImageRectangles.Cards.Hearts;
                            case Globals.Suit.Spades_Center:
                                return ImageRectangles.Cards.Spades;
                            default:
                                return ImageRectangles.Cards.Joker;
                        }
                    }
                    else
                    {
                        // Ordinary cards are looked up by suit and then rank. The *_Center suits
                        // have no case here, so a non-Joker with one of them is drawn as a card
                        // back.
                        switch (card.suit)
                        {
                            case Globals.Suit.Clubs:

                                switch (card.rank)
                                {
                                    case Globals.Rank.Ace: return ImageRectangles.Cards.Clubs_Ace;
                                    case Globals.Rank.Eight: return ImageRectangles.Cards.Clubs_Eight;
                                    case Globals.Rank.Five: return ImageRectangles.Cards.Clubs_Five;
                                    case Globals.Rank.Four: return ImageRectangles.Cards.Clubs_Four;
                                    case Globals.Rank.Jack: return ImageRectangles.Cards.Clubs_Jack;
                                    case Globals.Rank.King: return ImageRectangles.Cards.Clubs_King;
                                    case Globals.Rank.Nine: return ImageRectangles.Cards.Clubs_Nine;
                                    case Globals.Rank.Queen: return ImageRectangles.Cards.Clubs_Queen;
                                    case Globals.Rank.Seven: return ImageRectangles.Cards.Clubs_Seven;
                                    case Globals.Rank.Six: return ImageRectangles.Cards.Clubs_Six;
                                    case Globals.Rank.Ten: return ImageRectangles.Cards.Clubs_Ten;
                                    case Globals.Rank.Three: return ImageRectangles.Cards.Clubs_Three;
                                    case Globals.Rank.Two: return ImageRectangles.Cards.Clubs_Two;
                                }

                                // A rank with no case breaks out of the switch and reaches the
                                // Back fallback at the end of the method.
                                break;

                            case Globals.Suit.Diamonds:
                                switch (card.rank)
                                {
                                    case Globals.Rank.Ace: return ImageRectangles.Cards.Diamonds_Ace;
                                    case Globals.Rank.Eight: return ImageRectangles.Cards.Diamonds_Eight;
                                    case Globals.Rank.Five: return ImageRectangles.Cards.Diamonds_Five;
                                    case Globals.Rank.Four: return ImageRectangles.Cards.Diamonds_Four;
                                    case Globals.Rank.Jack: return ImageRectangles.Cards.Diamonds_Jack;
                                    case Globals.Rank.King: return ImageRectangles.Cards.Diamonds_King;
                                    case Globals.Rank.Nine: return ImageRectangles.Cards.Diamonds_Nine;
                                    case Globals.Rank.Queen: return ImageRectangles.Cards.Diamonds_Queen;
                                    case Globals.Rank.Seven: return ImageRectangles.Cards.Diamonds_Seven;
                                    case Globals.Rank.Six: return ImageRectangles.Cards.Diamonds_Six;
                                    case Globals.Rank.Ten: return ImageRectangles.Cards.Diamonds_Ten;
                                    case Globals.Rank.Three: return ImageRectangles.Cards.Diamonds_Three;
                                    case Globals.Rank.Two: return ImageRectangles.Cards.Diamonds_Two;
                                }

                                break;

                            case Globals.Suit.Hearts:
                                switch (card.rank)
                                {
                                    case Globals.Rank.Ace: return ImageRectangles.Cards.Hearts_Ace;
                                    case Globals.Rank.Eight: return ImageRectangles.Cards.Hearts_Eight;
                                    case Globals.Rank.Five: return ImageRectangles.Cards.Hearts_Five;
                                    case Globals.Rank.Four: return ImageRectangles.Cards.Hearts_Four;
                                    case Globals.Rank.Jack: return ImageRectangles.Cards.Hearts_Jack;
                                    case Globals.Rank.King: return ImageRectangles.Cards.Hearts_King;
                                    case Globals.Rank.Nine: return ImageRectangles.Cards.Hearts_Nine;
                                    case Globals.Rank.Queen: return ImageRectangles.Cards.Hearts_Queen;
                                    case Globals.Rank.Seven: return ImageRectangles.Cards.Hearts_Seven;
                                    case Globals.Rank.Six: return ImageRectangles.Cards.Hearts_Six;
                                    case Globals.Rank.Ten: return ImageRectangles.Cards.Hearts_Ten;
                                    case Globals.Rank.Three: return ImageRectangles.Cards.Hearts_Three;
                                    case Globals.Rank.Two: return ImageRectangles.Cards.Hearts_Two;
                                }

                                break;

                            case Globals.Suit.Spades:
                                switch (card.rank)
                                {
                                    case Globals.Rank.Ace: return ImageRectangles.Cards.Spades_Ace;
                                    case Globals.Rank.Eight: return ImageRectangles.Cards.Spades_Eight;
                                    case Globals.Rank.Five: return ImageRectangles.Cards.Spades_Five;
                                    case Globals.Rank.Four: return ImageRectangles.Cards.Spades_Four;
                                    case Globals.Rank.Jack: return ImageRectangles.Cards.Spades_Jack;
                                    case Globals.Rank.King: return ImageRectangles.Cards.Spades_King;
                                    case Globals.Rank.Nine: return ImageRectangles.Cards.Spades_Nine;
                                    case Globals.Rank.Queen: return ImageRectangles.Cards.Spades_Queen;
                                    case Globals.Rank.Seven: return ImageRectangles.Cards.Spades_Seven;
                                    case Globals.Rank.Six: return ImageRectangles.Cards.Spades_Six;
                                    case Globals.Rank.Ten: return ImageRectangles.Cards.Spades_Ten;
                                    case Globals.Rank.Three: return ImageRectangles.Cards.Spades_Three;
                                    case Globals.Rank.Two: return ImageRectangles.Cards.Spades_Two;
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }

            // This single fallback covers face-down cards, unmatched suit or rank combinations and
            // logged exceptions.
            return ImageRectangles.Cards.Back;
        }

        /// <summary>
        /// Chooses the tint for a card sprite: Crimson for face-up Diamonds and Hearts, and Black
        /// for face-up Clubs and Spades. Face-down cards, other suits (including the *_Center ones)
        /// and exceptions all get Black.
        /// </summary>
        Color GetSpriteColor(Cards card)
        {
            try
            {
                if (card.faceUp)
                {
                    switch (card.suit)
                    {
                        case Globals.Suit.Clubs: return Color.Black;
                        case Globals.Suit.Spades: return Color.Black;
                        case Globals.Suit.Diamonds: return Color.Crimson;
                        case Globals.Suit.Hearts: return Color.Crimson;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }

            return Color.Black;
        }

        /// <summary>
        /// Draws the title screen inside one sprite batch that is begun here and ended in the
        /// finally block. DrawBackground_Scrolling draws into that same batch.
        /// </summary>
        private void DrawScreen_Title()
        {
            try
            {
                // Begin must come before the early return below, because the finally block calls
                // End on every path.
                Shared.mSpriteBatch.Begin();

                // With no signed-in profiles, only the centred sign-in message is drawn and the
                // rest of the screen is skipped.
                if (Globals.SignedInGamers.Count == 0)
                {
                    string NoProfile = "No profile signed in!  \n" +
                        "Press the Xbox Guide Button on the controller to sign in.";

                    Vector2 NoProfilePos = new Vector2(
                        (float)(Shared.mBounds2D_Screen.Width * 0.5f),
                        (float)(Shared.mBounds2D_Screen.Height * 0.5f));

                    this._font_Accidental_Presidency_20.DrawText(NoProfile, NoProfilePos,
                        Fonts.Accidental_Presidency_20.FontStyle.Regular, Color.White, FontShared.Align.Center);

                    // Returning from inside the try still runs the finally block, so the batch is
                    // ended on this path too.
                    return;
                }

                // The background starts 5% of the screen height down but keeps the full screen
                // height, so its bottom part runs past the screen edge. Example: on a
                // 720-pixel-high screen it is drawn at y = 36 with height 720.
                Shared.mSpriteBatch.Draw
                (
                   _textures.m_Backgrounds2,
                    new Rectangle(
                        0, (int)(Shared.mBounds2D_Screen.Height * 0.05f),
                        Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),
                    ImageRectangles.Backgrounds2.MainBG,
                    Color.White,
                    0.0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    1.0f
                );

                int xWidthCenter = Shared.mBounds2D_Screen.Width / 2;
                Vector2 scaleLogo = new Vector2(1.0f, 1.0f);
                Color stringLogo = Color.White;

                // The lightning overlay is drawn without the solid black fill, so the background
                // above stays visible beneath it.
                this.DrawBackground_Scrolling(false);

                // The prompt is drawn only while _titleMenuSwitch is below 25 and the title menu
                // is hidden, so whatever changes that counter decides when "PRESS START" appears.
                // The extra 5 pixels shift the text to the right of centre, and its y position is
                // fixed at 435 whatever the screen size.
                if (this._titleMenuSwitch < 25 && !this._ShowTitleMenu)
                {
                    this._font_Shortcut_20.DrawText("PRESS START", new Vector2((float)(xWidthCenter + 5), 435.0f),
                        Fonts.Shortcut_20.FontStyle.Regular, stringLogo, FontShared.Align.Center, scaleLogo, 0.0f, 0.1f, SpriteEffects.None);
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
            finally
            {
                // End pairs with the Begin above on every path, including the no-profile return
                // and a logged exception.
                Shared.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the optional full-screen black fill and the lightning flashes. It only issues Draw
        /// calls, so the caller must already have begun the sprite batch.
        /// </summary>
        private void DrawBackground_Scrolling(bool bSolidBG)
        {
            try
            {
                // A white tint with alpha 120 makes each flash partly see-through over whatever
                // was drawn before it.
                Color flashColor = new Color(Color.White, 120);

                if (bSolidBG)
                {
                    //
                    // Solid black bg
                    //
                    Shared.mSpriteBatch.Draw
                    (
                        this._textures.m_Images,
                        new Rectangle(
                            0, 0,
                            Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),
                        ImageRectangles.NYN_Images.BlackBar,
                        new Color(255, 255, 255, 255),
                        0.0f,
                        Vector2.Zero,
                        SpriteEffects.None,
                        1.0f
                    );
                }

                // All bounds are exclusive, so a timer of 10, 15 or anything from 20 to 25 draws
                // no flash. Values from 11 to 14, 16 to 19 and 26 to 29 can flash.
                if (this._lightningTimer > 10 && this._lightningTimer < 15 ||
                    this._lightningTimer > 15 && this._lightningTimer < 20 ||
                    this._lightningTimer > 25 && this._lightningTimer < 30)
                    {
                    // Next(0, 2) returns 0 or 1, so each call inside a flash window draws the
                    // white box with a one-in-two chance, which makes the flashes flicker.
                    if (this._randNumAI.Next(0, 2) == 1)
                    {
                        //
                        // White flashes
                        //
                        Shared.mSpriteBatch.Draw
                        (
                           this._textures.m_Images,
                            new Rectangle(
                                0, 0,
                                Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height),
                            ImageRectangles.NYN_Images.WhiteBox,
                            flashColor,
                            0.0f,
                            Vector2.Zero,
                            SpriteEffects.None,
                            1.0f
                        );
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// A linear search through the signed-in gamers that returns the first one on the given
        /// controller, or null when none is found or an exception is logged.
        /// </summary>
        SignedInGamer GetSignedInGamerForPlayerIndex(PlayerIndex playerIndex)
        {
            try
            {
                foreach (SignedInGamer iGamer in Globals.SignedInGamers)
                {
                    if (iGamer.PlayerIndex == playerIndex)
                    {
                        return iGamer;
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }

            return null;
        }

        /// <summary>
        /// Opens the title menu when any controller presses Start. The else-if chain checks pads
        /// one to four in order, so only the first pad pressing Start is handled on a call. Nothing
        /// is read while the Guide is visible.
        /// </summary>
        protected void HandleInput_TitleScreen(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                return;
            }

            try
            {
                if (this._State_PlayerOne.IsButtonPressed(Buttons.Start))
                {
                    // If nobody is signed in on that pad, the sign-in Guide opens with four panes
                    // and local profiles allowed.
                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.One) == null)
                    {
                        Guide.ShowSignIn(4, false);
                    }

                    // This lookup runs again after the sign-in request. The menu opens on this
                    // call only if a gamer is signed in on that pad at the moment of the check.
                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.One) != null)
                    {
                        // Records which pad opened the menu, so later calls such as
                        // ShowMarketplace act for that profile.
                        this._firstPlayerIndex = PlayerIndex.One;

                        this._ShowTitleMenu = true;
                        // A HaltButtonInput entry is queued when the menu opens, so the same Start
                        // press should not carry into menu input.
                        Main._GameQueues.Add(new GameQueue("HaltButtonInput", Main._gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
                        Main._sound.Play("MenuForward");
                    }
                }
                else if (this._State_PlayerTwo.IsButtonPressed(Buttons.Start))
                {
                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Two) == null)
                    {
                        Guide.ShowSignIn(4, false);
                    }

                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Two) != null)
                    {
                        this._firstPlayerIndex = PlayerIndex.Two;

                        this._ShowTitleMenu = true;
                        Main._GameQueues.Add(new GameQueue("HaltButtonInput", Main._gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
                        Main._sound.Play("MenuForward");
                    }
                }
                else if (this._State_PlayerThree.IsButtonPressed(Buttons.Start))
                {
                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Three) == null)
                    {
                        Guide.ShowSignIn(4, false);
                    }

                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Three) != null)
                    {
                        this._firstPlayerIndex = PlayerIndex.Three;

                        this._ShowTitleMenu = true;
                        Main._GameQueues.Add(new GameQueue("HaltButtonInput", Main._gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
                        Main._sound.Play("MenuForward");
                    }
                }
                else if (this._State_PlayerFour.IsButtonPressed(Buttons.Start))
                {
                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Four) == null)
                    {
                        Guide.ShowSignIn(4, false);
                    }

                    if (this.GetSignedInGamerForPlayerIndex(PlayerIndex.Four) != null)
                    {
                        this._firstPlayerIndex = PlayerIndex.Four;

                        this._ShowTitleMenu = true;
                        Main._GameQueues.Add(new GameQueue("HaltButtonInput", Main._gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
                        Main._sound.Play("MenuForward");
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Opens the Marketplace for the profile that opened the menu. If the call throws, an error
        /// message is stored in _errorMessage and the exception is logged.
        /// </summary>
        private void ShowMarketplace()
        {
            try
            {
                Guide.ShowMarketplace(this._firstPlayerIndex);
            }
            catch (Exception e)
            {
                this._errorMessage = "The current profile is not authorized to purchase games.";
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Handles input for the current title submenu. Only _State_PlayerOne is read here,
        /// whichever pad set _firstPlayerIndex. In every submenu, up and down move the selection
        /// (true means up), A confirms and B backs out. Nothing is read while the Guide is visible.
        /// </summary>
        protected void HandleInput_MainMenu(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                return;
            }

            try
            {
                switch (this._enum_titleMenu)
                {
                    case TitleMenus.MainMenu:

                        if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadUp))
                        {
                            this.SwitchSelection_TitleScreen_GameType(true);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadDown))
                        {
                            this.SwitchSelection_TitleScreen_GameType(false);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.A))
                        {
                            // The MainMenu A press plays no sound here, unlike the lobby and
                            // options menus below.
                            this.HandleSelection_TitleScreen_GameType(gameTime);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.B))
                        {
                            // Backing out of the main menu hides the title menu, halts input
                            // briefly, resets the first player to pad One and clears m_isPlaying
                            // on the Player tagged to each signed-in gamer.
                            this._ShowTitleMenu = false;
                            Main._GameQueues.Add(new GameQueue("HaltButtonInput", Main._gameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1));
                            this._firstPlayerIndex = PlayerIndex.One;

                            foreach (SignedInGamer iGamer in Globals.SignedInGamers)
                            {
                                (iGamer.Tag as Player).m_isPlaying = false;
                            }
                        }
                        break;

                    case TitleMenus.LocalLobbyActionMenu:
                    case TitleMenus.XboxLiveLobbyActionMenu:

                        if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadUp))
                        {
                            this.SwitchSelection_TitleScreen_LobbyAction(true);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadDown))
                        {
                            this.SwitchSelection_TitleScreen_LobbyAction(false);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.A))
                        {
                            // The forward sound plays after the selection handler, so it plays
                            // even if the handler changes the menu.
                            this.HandleSelection_TitleScreen_LobbyAction(gameTime);
                            Main._sound.Play("MenuForward");
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.B))
                        {
                            // From a lobby menu, B goes back to the main menu, not straight to the
                            // title screen.
                            this._enum_titleMenu = TitleMenus.MainMenu;
                            Main._sound.Play("MenuBack");
                        }
                        break;

                    case TitleMenus.OptionsMenu:

                        if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickUp) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadUp))
                        {
                            this.SwitchSelection_TitleScreen_Options(true);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.LeftThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.RightThumbstickDown) ||
                            this._State_PlayerOne.IsButtonPressed(Buttons.DPadDown))
                        {
                            this.SwitchSelection_TitleScreen_Options(false);
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.A))
                        {
                            this.HandleSelection_TitleScreen_Options(gameTime);
                            Main._sound.Play("MenuForward");
                        }
                        else if (this._State_PlayerOne.IsButtonPressed(Buttons.B))
                        {
                            this._enum_titleMenu = TitleMenus.MainMenu;
                            Main._sound.Play("MenuBack");
                        }
                        break;
                }

                // X opens the local player chooser only from a lobby menu. It is checked after the
                // switch, so if B moved back to MainMenu earlier in this call, X is ignored.
                if (this._enum_titleMenu != TitleMenus.MainMenu &&
                    this._enum_titleMenu != TitleMenus.OptionsMenu &&
                    this._State_PlayerOne.IsButtonPressed(Buttons.X))
                {
                    this._showChooseLocalPlayers = true;
                    Main._sound.Play("MenuForward");
                }

                // Y opens the Marketplace from any submenu, but only in trial mode.
                if (this._State_PlayerOne.IsButtonPressed(Buttons.Y) &&
                    Guide.IsTrialMode)
                {
                    this.ShowMarketplace();
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// Returns true only in an XboxLiveGame when a local gamer whose tagged Player is playing
        /// is not signed in to Live. Gamers without a Player tag are ignored. It returns false for
        /// other game types or when an exception is logged.
        /// </summary>
        private bool IsNonLiveProfileSignedIn()
        {
            //
            // Not signed in to live for xbox live mode
            //
            try
            {
                if (Globals.SignedInGamers.Count > 0 &&
                    Main._enum_GameType == GameType.XboxLiveGame)
                {
                    foreach (SignedInGamer iGamer in Globals.SignedInGamers)
                    {
                        if ((iGamer.Tag is Player) &&
                            (iGamer.Tag as Player).m_isPlaying &&
                            !iGamer.IsSignedInToLive)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }

            return false;
        }

        /// <summary>
        /// Guests are not allowed in HeadsUpMatch or EliminationMatch. For any other match type the
        /// result is false whatever guests are present.
        /// </summary>
        private bool IsGuestCountIllegal()
        {
            if ((Main._enum_MatchType == MatchType.HeadsUpMatch ||
                Main._enum_MatchType == MatchType.EliminationMatch) &&
                 this.IsGuestsPresent())
            {
                return true;
            }

            return false;
        }

        private bool IsAnyLocalPlayersPlaying()
        {
            // True when at least one signed-in gamer has a Player tag marked as playing.
            return this.CountLocalPlayersPlaying() > 0;
        }

        private IEnumerable<SignedInGamer> GetLocalPlayersPlaying()
        {
            return this.GetLocalPlayersPlaying(false);
        }

        /// <summary>
        /// Collects the signed-in gamers whose Player tag is marked as playing. When
        /// returnFirstGamer is true the list holds at most one gamer. When nobody is playing it is
        /// empty, never null.
        /// </summary>
        private IEnumerable<SignedInGamer> GetLocalPlayersPlaying(bool returnFirstGamer)
        {
            List<SignedInGamer> localPlayers = new List<SignedInGamer>();

            foreach (SignedInGamer iGamer in Globals.SignedInGamers)
            {
                if ((iGamer.Tag is Player) &&
                    (iGamer.Tag as Player).m_isPlaying)
                {
                    localPlayers.Add(iGamer);

                    if (returnFirstGamer)
                    {
                        return localPlayers;
                    }
                }
            }

            return localPlayers;
        }

        /// <summary>
        /// Counts the same gamers that GetLocalPlayersPlaying would return, without building a
        /// list.
        /// </summary>
        private int CountLocalPlayersPlaying()
        {
            int numPlayers = 0;

            foreach (SignedInGamer iGamer in Globals.SignedInGamers)
            {
                if ((iGamer.Tag is Player) &&
                    (iGamer.Tag as Player).m_isPlaying)
                {
                    numPlayers++;
                }
            }

            return numPlayers;
        }

        /// <summary>
        /// Reports guests when any machine in the network session has more than one gamer, or when
        /// more than one local player is playing. Example: with no session and two local players
        /// playing, it returns true. With no session, only the local count decides. An exception is
        /// logged and gives false.
        /// </summary>
        private bool IsGuestsPresent()
        {
            try
            {
                if (Main._networkHelper.NetworkSession != null)
                {
                    foreach (NetworkGamer iNetGamer in Main._networkHelper.NetworkSession.AllGamers)
                    {
                        if (iNetGamer.Machine.Gamers.Count > 1)
                        {
                            return true;
                        }
                    }
                }

                return this.CountLocalPlayersPlaying() > 1;
            }
            catch (Exception e)
            {
                SharedCode.Error.Write_Ex(e);
            }

            return false;
        }

        /// <summary>
        /// True only in trial mode while the game type is XboxLiveGame. Local game types are never
        /// disabled by this check.
        /// </summary>
        private bool IsFeatureDisabled()
        {
            return Guide.IsTrialMode && (Main._enum_GameType == GameType.XboxLiveGame);
        }

        #endregion
    }
}
