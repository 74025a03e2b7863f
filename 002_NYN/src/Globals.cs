/*
 * Maps the card table's places (a pile, up to eight player seats and up to six shuffle piles) to
 * screen positions and rotations, and steps the turn order around the table. Positions are vectors
 * that are converted to pixel points through Shared.Vector2ToPoint against
 * Shared.mBounds2D_Screen. Pile and shuffle spots are fixed, while seat positions come from
 * GetIndexCenterPosition and depend on Main._TotalPlayers. Player hands are spaced and fanned by
 * each card's order index, read against Deck.PlayerCardCounts. Turn changes move a 1-based turn
 * number with wrap-around and pass over eliminated players in elimination matches. Most methods
 * catch exceptions, log them through Error.Write_Ex and return a fallback value instead of
 * throwing.
 */
using Microsoft.Xna.Framework;
using SharedCode;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace NORBETRO
{
    /// <summary>
    /// Static, so every field here is shared by all callers for the life of the process.
    /// IsLocationInDeck and IsLocationLocal are extension methods on Location.
    /// </summary>
    public static class Globals
    {
        // Setting and receiving Rectangles
        public static Rectangle cardDimensions = new Rectangle(0,0, 45, 55);

        /// <summary>
        /// Returns the center of positoin of a players hand.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Vector2 GetHandCenterPosition(int index)
        {
            // For indexes 1 to 8 this resolves through GetLocationCenterPosition's fallback to
            // GetIndexCenterPosition(index). Any other index is turned into Player1 first, so it
            // returns seat 1's position.
            return GetLocationCenterPosition(GetLocationForIndex(index));
        }

        /// <summary>
        /// Values run from Ace = 1 up to King = 13, with Joker at 14, so casting a rank to int
        /// gives its face number and puts Joker above King.
        /// </summary>
        public enum Rank
        {
            Joker = 14,
            King = 13,
            Queen = 12,
            Jack = 11,
            Ten = 10,
            Nine = 9,
            Eight = 8,
            Seven = 7,
            Six = 6,
            Five = 5,
            Four = 4,
            Three = 3,
            Two = 2,
            Ace = 1,
        }
        /// <summary>
        /// The four base suits are 0 to 3 and their _Center variants are 4 to 7, each offset by 4,
        /// with NoSuit at 8. The mapping to the center variants is still done by the switch below,
        /// not by arithmetic.
        /// </summary>
        public enum Suit
        {
            Hearts = 0,
            Diamonds = 1,
            Spades = 2,
            Clubs = 3,
            Hearts_Center = 4,
            Diamonds_Center = 5,
            Spades_Center = 6,
            Clubs_Center = 7,
            NoSuit = 8,
        }
        public static Suit GetSuitCenterEnumForSuit(Suit suit)
        {
            try
            {
                // Only the four base suits are translated. A suit that is already a _Center value,
                // or NoSuit, falls out of the switch unchanged.
                switch (suit)
                {
                    case Suit.Clubs:
                        return Suit.Clubs_Center;
                    case Suit.Diamonds:
                        return Suit.Diamonds_Center;
                    case Suit.Hearts:
                        return Suit.Hearts_Center;
                    case Suit.Spades:
                        return Suit.Spades_Center;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Reached for _Center suits and NoSuit, and after a logged exception, so the input
            // comes back as is.
            return suit;
        }

        /// <summary>
        /// The current location in the deck.
        /// </summary>
        public enum Location
        {
            /// <summary>
            /// With implicit numbering, Pile is 0 and Player1 to Player8 are 1 to 8, so
            /// (int)PlayerN == N. This matches GetLocationForInteger and GetIndexForLocation.
            /// Shuffle_1 to Shuffle_6 continue at 9 to 14.
            /// </summary>
            Pile,
            Player1,
            Player2,
            Player3,
            Player4,
            Player5,
            Player6,
            Player7,
            Player8,
            Shuffle_1,
            Shuffle_2,
            Shuffle_3,
            Shuffle_4,
            Shuffle_5,
            Shuffle_6,
        }
        public static Location GetNextDeckLocation(Location location)
        {
            try
            {
                // The number of shuffle piles depends on Main._CardsPerPlayer. Below 8 the cycle
                // is Shuffle_1 → 2 → 3 → 1. At 8 or more it runs through all six piles before
                // wrapping back to Shuffle_1.
                if (Main._CardsPerPlayer < 8)
                {
                    switch (location)
                    {
                        case Location.Shuffle_1:
                            return Location.Shuffle_2;
                        case Location.Shuffle_2:
                            return Location.Shuffle_3;
                        case Location.Shuffle_3:
                            return Location.Shuffle_1;
                    }
                }
                else
                {
                    switch (location)
                    {
                        case Location.Shuffle_1:
                            return Location.Shuffle_2;
                        case Location.Shuffle_2:
                            return Location.Shuffle_3;
                        case Location.Shuffle_3:
                            return Location.Shuffle_4;
                        case Location.Shuffle_4:
                            return Location.Shuffle_5;
                        case Location.Shuffle_5:
                            return Location.Shuffle_6;
                        case Location.Shuffle_6:
                            return Location.Shuffle_1;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Used for any location outside the active cycle: Pile, player seats, Shuffle_4 to
            // Shuffle_6 while in three-pile mode, and after a logged exception. Each of these
            // restarts the cycle at Shuffle_1.
            return Location.Shuffle_1;
        }
        /// <summary>
        /// The current direction of play.
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// RotationDirection turns these into rotation values. Maximum and Minimum are not
            /// directions of play. GetLocationRotation uses them as the wrap bounds.
            /// </summary>
            Up,
            Down,
            Left,
            Right,
            Maximum,
            Minimum,
        }

        /// <summary>
        /// Returns the time limit Position.
        /// </summary>
        /// <returns></returns>
        private static Vector2 timeLimitPosition = new Vector2(0.45f, 0.35f);
        /// <summary>
        /// Returns the stored field itself. Because Vector2 is a struct, callers receive a copy and
        /// cannot move the stored position.
        /// </summary>
        public static Vector2 GetTimeLimitPosition()
        {
            return timeLimitPosition;
        }

        // Center Location Vectors
        private static Vector2 pileCenter = new Vector2(0.5f, 0.51f);
        /// <summary>
        /// GetNextDeckLocation reaches Shuffle_4 to Shuffle_6 only when Main._CardsPerPlayer is 8
        /// or more. With fewer cards, only the first three centers are visited through that cycle.
        /// </summary>
        private static Vector2 shuffle1Center = new Vector2(0.5f, 0.34f);
        private static Vector2 shuffle2Center = new Vector2(0.38f, 0.61f);
        private static Vector2 shuffle3Center = new Vector2(0.62f, 0.61f);
        private static Vector2 shuffle4Center = new Vector2(0.38f, 0.43f);
        private static Vector2 shuffle5Center = new Vector2(0.5f, 0.7f);
        private static Vector2 shuffle6Center = new Vector2(0.62f, 0.43f);

        /// <summary>
        /// The seat locations of local players. IsIndexLocal, IsTeamLocal and IsLocationLocal all
        /// search it. Nothing in this class adds to it, so it stays empty until other code fills
        /// it, and every local check returns false until then.
        /// </summary>
        public static List<Location> localUsers = new List<Location>();

        /// <summary>
        /// Returns the center position of a location.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static Vector2 GetLocationCenterPosition(Location location)
        {
            try
            {
                // Pile and shuffle piles have fixed centers. Player seats fall out of the switch
                // and are placed by the player-count layout below.
                switch (location)
                {
                    case Location.Pile:
                        return pileCenter;
                    case Location.Shuffle_1:
                        return shuffle1Center;
                    case Location.Shuffle_2:
                        return shuffle2Center;
                    case Location.Shuffle_3:
                        return shuffle3Center;
                    case Location.Shuffle_4:
                        return shuffle4Center;
                    case Location.Shuffle_5:
                        return shuffle5Center;
                    case Location.Shuffle_6:
                        return shuffle6Center;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Only Player1 to Player8 reach here in normal flow. They become indexes 1 to 8, so
            // the seat position depends on Main._TotalPlayers. For example, Player2 in a 4-player
            // game lands at topRight.
            return GetIndexCenterPosition(GetIndexForLocation(location));
        }

        public static float DefaultLayerDepth = .8f;
        /// <summary>
        /// The Y value of the top row of seats (midTop, topRight, topLeft) in
        /// GetIndexCenterPosition.
        /// </summary>
        public static float _topMostIconframe = 0.265f;

        /// <summary>
        /// Picks a named seat spot from a layout chosen by Main._TotalPlayers (3 to 8), then lifts
        /// it by yAdjust. Example: 4 players, index 1 gives bottomRight = (0.35 − 0.015, 0.92) =
        /// (0.335, 0.92), returned as (0.335, 0.885). Any player count outside 3 to 8 returns
        /// Vector2.One. An index not listed for that count leaves returnPosition at zero, giving
        /// (0, −0.035).
        /// </summary>
        public static Vector2 GetIndexCenterPosition(int index)
        {
            try
            {
                // Spots with X below 0.5 get adjust (−0.015) and spots above 0.5 get adjustPlus
                // (+0.017), so both sides shift slightly away from the middle. Centered spots
                // (0.5) get neither.
                float adjust = -0.015f;
                float adjustPlus = 0.017f;
                Vector2 midTop = new Vector2(0.5f, _topMostIconframe);
                // Several spots copy another spot's Y so that mirrored pairs stay level. For
                // example, topLeft uses midTop.Y, and the bottom pairs share bottomRightTop.Y,
                // bottomRightBottom.Y and rightBottom.Y.
                Vector2 topRight = new Vector2(0.35f + adjust, _topMostIconframe);
                Vector2 topLeft = new Vector2(0.65f + adjustPlus, midTop.Y);
                Vector2 midLeft = new Vector2(0.275f + adjust, 0.325f);
                Vector2 midRight = new Vector2(0.725f + adjustPlus, midLeft.Y);
                Vector2 bottomRightTop = new Vector2(0.2f + adjust, 0.48f);
                Vector2 bottomLeftTop = new Vector2(0.8f + adjustPlus, bottomRightTop.Y);
                Vector2 bottomRightBottom = new Vector2(0.2f + adjust, 0.59f);
                Vector2 bottomLeftBottom = new Vector2(0.8f + adjustPlus, bottomRightBottom.Y);
                Vector2 rightBottom = new Vector2(0.2f + adjust, 0.7f);
                Vector2 leftBottom = new Vector2(0.8f + adjustPlus, rightBottom.Y);
                Vector2 bottomCenter = new Vector2(0.5f, 0.92f);
                Vector2 bottomRight = new Vector2(0.35f + adjust, bottomCenter.Y);
                Vector2 bottomLeft = new Vector2(0.65f + adjustPlus, bottomCenter.Y);

                Vector2 returnPosition = Vector2.Zero;
                float yAdjust = 0f;

                // Each case sets the same yAdjust of −0.035. The per-count branches differ only in
                // which spot each index takes, so changing the vertical offset means editing every
                // case.
                switch (Main._TotalPlayers)
                {
                    case 3:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = midLeft;
                                break;
                            case 2:
                                returnPosition = bottomCenter;
                                break;
                            case 3:
                                returnPosition = midRight;
                                break;
                        }

                        // A new vector is built from the chosen spot with only Y shifted. The
                        // shared spot variables themselves are rebuilt on every call, so nothing
                        // persists between calls.
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                    case 4:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = bottomRight;
                                break;
                            case 2:
                                returnPosition = topRight;
                                break;
                            case 3:
                                returnPosition = topLeft;
                                break;
                            case 4:
                                returnPosition = bottomLeft;
                                break;
                        }
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                    case 5:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = bottomRightBottom;
                                break;
                            case 2:
                                returnPosition = topRight;
                                break;
                            case 3:
                                returnPosition = topLeft;
                                break;
                            case 4:
                                returnPosition = bottomLeftBottom;
                                break;
                            case 5:
                                returnPosition = bottomCenter;
                                break;
                        }
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                    case 6:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = bottomRight;
                                break;
                            case 2:
                                returnPosition = bottomRightBottom;
                                break;
                            case 3:
                                returnPosition = topRight;
                                break;
                            case 4:
                                returnPosition = topLeft;
                                break;
                            case 5:
                                returnPosition = bottomLeftBottom;
                                break;
                            case 6:
                                returnPosition = bottomLeft;
                                break;
                        }
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                    case 7:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = rightBottom;
                                break;
                            case 2:
                                returnPosition = bottomRightTop;
                                break;
                            case 3:
                                returnPosition = topRight;
                                break;
                            case 4:
                                returnPosition = topLeft;
                                break;
                            case 5:
                                returnPosition = bottomLeftTop;
                                break;
                            case 6:
                                returnPosition = leftBottom;
                                break;
                            case 7:
                                returnPosition = bottomCenter;
                                break;
                        }
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                    case 8:
                        yAdjust = -0.035f;
                        switch (index)
                        {
                            case 1:
                                returnPosition = bottomRight;
                                break;
                            case 2:
                                returnPosition = rightBottom;
                                break;
                            case 3:
                                returnPosition = bottomRightTop;
                                break;
                            case 4:
                                returnPosition = topRight;
                                break;
                            case 5:
                                returnPosition = topLeft;
                                break;
                            case 6:
                                returnPosition = bottomLeftTop;
                                break;
                            case 7:
                                returnPosition = leftBottom;
                                break;
                            case 8:
                                returnPosition = bottomLeft;
                                break;
                        }
                        return new Vector2(returnPosition.X, returnPosition.Y + yAdjust);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Reached when Main._TotalPlayers is outside 3 to 8 or after a logged exception.
            return Vector2.One;
        }
        /// <summary>
        /// Returns the correct rotation value for a direction.
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static float RotationDirection(Direction direction)
        {
            try
            {
                // Down, Left and Right are fixed multiples of Right's 0.78 (×2 and ×3). Maximum
                // (6.24) is the full-turn amount that GetLocationRotation adds or subtracts to
                // wrap a rotation back into range.
                switch (direction)
                {
                    case Direction.Up:
                        return 0f;
                    case Direction.Down:
                        return 1.56f;
                    case Direction.Left:
                        return 2.34f;
                    case Direction.Right:
                        return .78f;
                    case Direction.Maximum:
                        return 6.24f;
                    case Direction.Minimum:
                        return 0f;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Only reachable after a logged exception, because the switch covers every Direction
            // value.
            return 0f;
        }

        /// <summary>
        /// For Card Locations. Returns the CardBackgroundAnimation position for the player or deck.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static Vector2 GetLocationPosition(Location location)
        {
            // With orderIndex 0 a player hand resolves to its first card slot. Pile and shuffle
            // piles ignore the index.
            return GetLocationPosition(location, 0);
        }

        /// <summary>
        /// Returns the CardBackgroundAnimation position for the deck or player. Adjusted for deck.cs plp card counts.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="orderIndex"></param>
        /// <returns></returns>
        public static Vector2 GetLocationPosition(Location location, int orderIndex)
        {
            try
            {
                // Pile and shuffle piles always sit on their fixed center. Only player seats are
                // spread card by card.
                switch (location)
                {
                    case Location.Pile:
                        return GetLocationCenterPosition(location);
                    case Location.Shuffle_1:
                    case Location.Shuffle_2:
                    case Location.Shuffle_3:
                    case Location.Shuffle_4:
                    case Location.Shuffle_5:
                    case Location.Shuffle_6:
                        return GetLocationCenterPosition(location);
                    default:
                        // Before any card counts exist, player cards stack on the seat center
                        // instead of being spaced.
                        if (Deck.PlayerCardCounts.Count > 0)
                        {
                            return SpacePlayerCards(location, orderIndex);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Also the result for player seats while Deck.PlayerCardCounts is empty, and after a
            // logged exception.
            return GetLocationCenterPosition(location);
        }

        /// <summary>
        /// Centers the player cards to the CenterOfScreen and splits evenly on both sides with 14px between cards.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="orderIndex"></param>
        /// <returns></returns>
        public static Vector2 SpacePlayerCards(Location location, int orderIndex)
        {
            // Stays at the default point if the first conversion throws. In that case the method
            // returns the conversion of (0, 0).
            Point spacedPoint = new Point();
            try
            {
                // The horizontal distance in pixels between adjacent cards of a hand.
                int cardSpace = 14;
                // When the location has no entry in Deck.PlayerCardCounts, this returns the list
                // count. The index lookups below then throw, the error is logged, and the seat's
                // unshifted center is returned.
                int pcc_index = GetPCCIndexForLocation(location);

                spacedPoint = Shared.Vector2ToPoint(GetLocationCenterPosition(location), Shared.mBounds2D_Screen);

                // Moves left by half of (half card width + count × 14) and then back by 7.
                // Example: center X 640, count 5 → (22 + 70) / 2 = 46 → 594 → 601. All of this is
                // integer math, so odd totals truncate.
                spacedPoint.X = spacedPoint.X - (((cardDimensions.Width / 2) + (Deck.PlayerCardCounts[pcc_index].count * cardSpace)) / 2);
                spacedPoint.X = spacedPoint.X + (cardSpace / 2);

                // The right edge of the hand span. In the example this is 601 + 92 + 7 = 700.
                int lastPoint = spacedPoint.X + ((cardDimensions.Width / 2) + (Deck.PlayerCardCounts[pcc_index].count * cardSpace)) + cardSpace / 2;
                // Keeps the hand inside the middle 80% of the screen width. A start left of 10% is
                // moved up to 10%. Otherwise a right edge past 90% slides the whole hand left by
                // the overshoot. Only one side is corrected, so a hand wider than 80% still
                // overflows on the right.
                if (spacedPoint.X < Shared.mBounds2D_Screen.Width * 0.1f)
                {
                    spacedPoint.X = spacedPoint.X + ((int)(Shared.mBounds2D_Screen.Width * 0.1f) - spacedPoint.X);
                }
                else if (lastPoint > Shared.mBounds2D_Screen.Width * 0.90f)
                {
                    spacedPoint.X = spacedPoint.X - (lastPoint - (int)(Shared.mBounds2D_Screen.Width * 0.9f));
                }

                // Each card moves 14 px right per order index. In the example, index 0 is at 601
                // and index 4 is at 657. Y stays at the seat center.
                spacedPoint.X = spacedPoint.X + orderIndex * cardSpace;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Converted back to the screen-relative form used by the other position methods.
            return Shared.PointToVector2(new Point(spacedPoint.X, spacedPoint.Y), Shared.mBounds2D_Screen);
        }

        /// <summary>
        /// Centers the shuffle cards on their location and spreads them with 1px between cards, kept on screen.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="orderIndex"></param>
        /// <returns></returns>
        public static Vector2 SpaceShuffleCards(Location location, int orderIndex)
        {
            Point spacedPoint = new Point();
            try
            {
                // Always spreads a 54-card pile, whatever the current pile size.
                int cardCount = 54;
                int cardSpace = 1;

                spacedPoint = Shared.Vector2ToPoint(GetLocationCenterPosition(location), Shared.mBounds2D_Screen);

                // Total span = 45 + 53 × 1 = 98 px, so the first card starts 49 px left of the
                // center. Example: center X 640 → start 591, end 689.
                spacedPoint.X = spacedPoint.X - (((cardDimensions.Width) + ((cardCount - 1) * cardSpace)) / 2);

                int lastPoint = spacedPoint.X + (cardDimensions.Width + ((cardCount - 1) * cardSpace));
                // The clamp here is the full screen width, not the 10% to 90% band used for hands.
                // A start below 0 is set to 0. Otherwise an end past the width shifts the span
                // left by the overshoot.
                if (spacedPoint.X < 0)
                {
                    spacedPoint.X = spacedPoint.X + (0 - spacedPoint.X);
                }
                else if (lastPoint > Shared.mBounds2D_Screen.Width)
                {
                    spacedPoint.X = spacedPoint.X - (lastPoint - (int)Shared.mBounds2D_Screen.Width);
                }

                // One pixel per order index. In the example, index 10 lands at 601.
                spacedPoint.X = spacedPoint.X + orderIndex * cardSpace;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return Shared.PointToVector2(new Point(spacedPoint.X, spacedPoint.Y), Shared.mBounds2D_Screen);
        }
        /// <summary>
        /// Sets location rotation as CenterRotation unless a deck, then sets rotated according to playercards
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static float GetLocationRotation(Location location, int orderIndex)
        {
            // For player seats the base is GetLocationCenterRotation's default of 0. Cards are
            // then fanned by 0.05 per step away from the middle, and anything that goes below
            // Minimum (0) is wrapped up by Maximum (6.24).
            float rotation = 0f;
            try
            {
                float adjustRotation = .05f;
                int pcc_index = GetPCCIndexForLocation(location);
                rotation = GetLocationCenterRotation(location);
                // Shuffle piles keep their fixed pile rotation and are never fanned.
                if (IsLocationInDeck(location))
                {
                    return rotation;
                }

                int middle = 0;
                bool isEven = false;
                // Guards against GetPCCIndexForLocation returning the list count for an unknown
                // location, such as Pile. Without a matching entry, or with one card or fewer, the
                // base rotation is returned.
                if (Deck.PlayerCardCounts.Count > pcc_index)
                {
                    if (Deck.PlayerCardCounts[pcc_index].count > 1)
                    {
                        // With an even count, middle is count / 2 and the two cards at middle and
                        // middle + 1 straddle the center. With an odd count, middle is count / 2 +
                        // 1; for example, count 5 → middle 3, which is the unrotated card.
                        if (Deck.PlayerCardCounts[pcc_index].count % 2 == 0)
                        {
                            isEven = true;
                            middle = Deck.PlayerCardCounts[pcc_index].count / 2;
                        }
                        else
                        {
                            middle = Deck.PlayerCardCounts[pcc_index].count / 2;
                            middle++;
                        }
                        if (isEven)
                        {
                            if (orderIndex < middle)
                            {
                                // Even case, cards before middle. Example: count 4 (middle 2),
                                // orderIndex 1 → 0 − (1 × 0.05 + 0.025) = −0.075, which wraps to
                                // 6.165. OrderIndex 0 gives −0.125, which wraps to 6.115.
                                rotation -= (middle - orderIndex) * adjustRotation + adjustRotation / 2;
                                if (rotation < RotationDirection(Direction.Minimum))
                                {
                                    // Keeps the value between Minimum and Maximum, so a small tilt
                                    // to one side is expressed as almost a full turn.
                                    rotation += RotationDirection(Direction.Maximum);
                                }
                            }
                            else if (orderIndex > middle + 1)
                            {
                                // Even case, cards after the central pair. Example: count 4,
                                // orderIndex 4 → (4 − 3) × 0.05 + 0.025 = +0.075.
                                rotation += (orderIndex - (middle + 1)) * adjustRotation + adjustRotation / 2;
                                if (rotation > RotationDirection(Direction.Maximum))
                                {
                                    rotation -= RotationDirection(Direction.Maximum);
                                }
                            }
                            else if (orderIndex == middle)
                            {
                                // The central pair tilts by half a step each way (−0.025 and
                                // +0.025), so neither card sits exactly upright.
                                rotation -= adjustRotation / 2;
                                if (rotation < RotationDirection(Direction.Minimum))
                                {
                                    rotation += RotationDirection(Direction.Maximum);
                                }
                            }
                            else if (orderIndex == middle + 1)
                            {
                                rotation += adjustRotation / 2;
                                if (rotation > RotationDirection(Direction.Maximum))
                                {
                                    rotation -= RotationDirection(Direction.Maximum);
                                }
                            }
                            return rotation;
                        }
                        else
                        {
                            // Odd case. Example: count 5, middle 3. OrderIndex 1 → −0.1, which
                            // wraps to 6.14. OrderIndex 5 → +0.1. OrderIndex 3 keeps the base
                            // rotation.
                            if (orderIndex < middle)
                            {
                                rotation -= (middle - orderIndex) * adjustRotation;
                                if (rotation < RotationDirection(Direction.Minimum))
                                {
                                    rotation += RotationDirection(Direction.Maximum);
                                }
                            }
                            else if (orderIndex > middle)
                            {
                                rotation += (orderIndex - middle) * adjustRotation;
                                if (rotation > RotationDirection(Direction.Maximum))
                                {
                                    rotation -= RotationDirection(Direction.Maximum);
                                }
                            }
                            else
                            {
                                return rotation;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return rotation;
        }

        /// <summary>
        /// A linear search of Deck.PlayerCardCounts for the first entry whose location matches,
        /// returning that entry's position in the list.
        /// </summary>
        private static int GetPCCIndexForLocation(Location location)
        {
            int pcc_count = 0;
            try
            {
                foreach (CardCounts pcc in Deck.PlayerCardCounts)
                {
                    if (pcc.location == location)
                    {
                        return pcc_count;
                    }
                    pcc_count++;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // If nothing matches, the loop has counted every entry, so the result is the list
            // count, one past the last valid index. Callers must bounds-check it:
            // GetLocationRotation does, and SpacePlayerCards relies on the exception path.
            return pcc_count;
        }
        /// <summary>
        /// Rotation for CardBackgroundAnimation at the center of the screen positions
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static float GetLocationCenterRotation(Location location)
        {
            // Shuffle_2 and Shuffle_6 tilt by +1.05, and Shuffle_3 and Shuffle_4 tilt by −1.05.
            // Pile, Shuffle_1 and Shuffle_5 stay at 0, and player seats get the default 0.
            try
            {
                switch (location)
                {
                    case Location.Pile:
                        return 0f;
                    case Location.Shuffle_1:
                        return 0f;
                    case Location.Shuffle_2:
                        return 1.05f;
                    case Location.Shuffle_3:
                        return -1.05f;
                    case Location.Shuffle_4:
                        return -1.05f;
                    case Location.Shuffle_5:
                        return 0f;
                    case Location.Shuffle_6:
                        return 1.05f;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 0f;
        }

        /// <summary>
        /// Checks to see if the location is in the deck.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static bool IsLocationInDeck(this Location location)
        {
            // True only for the six shuffle piles. Pile counts as outside the deck, so it goes
            // through GetLocationRotation's fan logic rather than returning early.
            try
            {
                switch (location)
                {
                    case Location.Shuffle_1:
                        return true;
                    case Location.Shuffle_2:
                        return true;
                    case Location.Shuffle_3:
                        return true;
                    case Location.Shuffle_4:
                        return true;
                    case Location.Shuffle_5:
                        return true;
                    case Location.Shuffle_6:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the position is in the deck.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public static bool IsPositionInDeck(Vector2 position)
        {
            try
            {
                // Uses exact Vector2 equality against the six fixed centers, with no tolerance. A
                // card position that has been spaced by SpaceShuffleCards or otherwise shifted
                // does not match.
                if (position == GetLocationCenterPosition(Location.Shuffle_1) ||
                    position == GetLocationCenterPosition(Location.Shuffle_2) ||
                    position == GetLocationCenterPosition(Location.Shuffle_3) ||
                    position == GetLocationCenterPosition(Location.Shuffle_4) ||
                    position == GetLocationCenterPosition(Location.Shuffle_5) ||
                    position == GetLocationCenterPosition(Location.Shuffle_6))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Returns the location for an index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Location GetLocationForIndex(int index)
        {
            try
            {
                // Accepts only 1 to 8. Zero, negatives and anything above 8 become Player1, so an
                // out-of-range index silently maps to seat 1.
                switch (index)
                {
                    case 1:
                        return Location.Player1;
                    case 2:
                        return Location.Player2;
                    case 3:
                        return Location.Player3;
                    case 4:
                        return Location.Player4;
                    case 5:
                        return Location.Player5;
                    case 6:
                        return Location.Player6;
                    case 7:
                        return Location.Player7;
                    case 8:
                        return Location.Player8;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return Location.Player1;
        }
        /// <summary>
        /// Returns the location for an integer.
        /// </summary>
        /// <param name="integer"></param>
        /// <returns></returns>
        public static Location GetLocationForInteger(int integer)
        {
            try
            {
                // Unlike GetLocationForIndex, 0 maps to Pile, and unknown values fall back to Pile
                // instead of Player1.
                switch (integer)
                {
                    case 0:
                        return Location.Pile;
                    case 1:
                        return Location.Player1;
                    case 2:
                        return Location.Player2;
                    case 3:
                        return Location.Player3;
                    case 4:
                        return Location.Player4;
                    case 5:
                        return Location.Player5;
                    case 6:
                        return Location.Player6;
                    case 7:
                        return Location.Player7;
                    case 8:
                        return Location.Player8;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return Location.Pile;
        }
        /// <summary>
        /// Returns whether the index Player is local.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsIndexLocal(int index)
        {
            try
            {
                // Goes through GetLocationForIndex, so an out-of-range index checks whether
                // Player1 is local.
                Location location = GetLocationForIndex(index);
                foreach (Location userLocation in localUsers)
                {
                    if (location == userLocation)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Returns true if any of the index players are on the team you sent.
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public static bool IsTeamLocal(Player.Team team)
        {
            try
            {
                // Looks up the Player for each local seat through Main.GetPlayerForLocation and
                // compares teams. An exception from that lookup is logged and the result is false.
                foreach (Location userLocation in localUsers)
                {
                    if (team == Main.GetPlayerForLocation(userLocation).m_team)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns whether the location is an index location Player that is local.
        /// </summary>
        /// <param name="userLocation"></param>
        /// <returns></returns>
        public static bool IsLocationLocal(this Location userLocation)
        {
            try
            {
                // Equivalent to localUsers.Contains(userLocation).
                foreach (Location loc in localUsers)
                {
                    if (userLocation == loc)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        /// <summary>
        /// Returns the position for the player with the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Vector2 GetPlayerPosition(int index)
        {
            try
            {
                // Gives the same result as GetHandCenterPosition for 1 to 8, and falls back to
                // seat 1 for any other index.
                switch (index)
                {
                    case 1:
                        return GetLocationCenterPosition(Location.Player1);
                    case 2:
                        return GetLocationCenterPosition(Location.Player2);
                    case 3:
                        return GetLocationCenterPosition(Location.Player3);
                    case 4:
                        return GetLocationCenterPosition(Location.Player4);
                    case 5:
                        return GetLocationCenterPosition(Location.Player5);
                    case 6:
                        return GetLocationCenterPosition(Location.Player6);
                    case 7:
                        return GetLocationCenterPosition(Location.Player7);
                    case 8:
                        return GetLocationCenterPosition(Location.Player8);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return GetLocationCenterPosition(Location.Player1);
        }

        /// <summary>
        /// Returns the turn index for the current location.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static int GetIndexForLocation(Location location)
        {
            try
            {
                // The inverse of GetLocationForIndex for player seats. Pile and every shuffle pile
                // return 1, so GetLocationCenterPosition would place them at seat 1 if they ever
                // reached its fallback.
                switch (location)
                {
                    case Location.Player1:
                        return 1;
                    case Location.Player2:
                        return 2;
                    case Location.Player3:
                        return 3;
                    case Location.Player4:
                        return 4;
                    case Location.Player5:
                        return 5;
                    case Location.Player6:
                        return 6;
                    case Location.Player7:
                        return 7;
                    case Location.Player8:
                        return 8;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return 1;
        }
        /// <summary>
        /// Switches the turn.
        /// </summary>
        /// <param name="clockwise"></param>
        /// <param name="skip"></param>
        public static void SwitchTurn(bool clockwise, bool skip = false)
        {
            try
            {
                // Changes the shared Server._turn in place, using 1-based seats from 1 to
                // Main._TotalPlayers. GetNextPlayerID repeats the same arithmetic without changing
                // state, so both must be edited together.
                if (skip)
                {
                    if (clockwise)
                    {
                        // A clockwise skip wraps by two. Example with 4 players: turn 3 → 5 == 4 +
                        // 1 → 1, and turn 4 → 6 == 4 + 2 → 2.
                        if (Server._turn + 2 == Main._TotalPlayers + 1)
                        {
                            Server._turn = 1;
                        }
                        else if (Server._turn + 2 == Main._TotalPlayers + 2)
                        {
                            Server._turn = 2;
                        }
                        else
                        {
                            Server._turn = Server._turn + 2;
                        }
                    }
                    else
                    {
                        // A counter-clockwise skip wraps the other way. Example with 4 players:
                        // turn 2 → 0 → 4, and turn 1 → −1 → 3.
                        if (Server._turn - 2 == 0)
                        {
                            Server._turn = Main._TotalPlayers;
                        }
                        else if (Server._turn - 2 == -1)
                        {
                            Server._turn = Main._TotalPlayers - 1;
                        }
                        else
                        {
                            Server._turn = Server._turn - 2;
                        }
                    }
                }
                else if (clockwise)
                {
                    // A single step wraps 1 ↔ Main._TotalPlayers. Example with 4 players:
                    // clockwise from 4 gives 1, and counter-clockwise from 1 gives 4.
                    if (Server._turn + 1 == Main._TotalPlayers + 1)
                    {
                        Server._turn = 1;
                    }
                    else
                    {
                        Server._turn++;
                    }
                }
                else
                {
                    if (Server._turn - 1 == 0)
                    {
                        Server._turn = Main._TotalPlayers;
                    }
                    else
                    {
                        Server._turn--;
                    }
                }

                // During play in any of the three elimination match types, landing on an
                // eliminated player recurses one seat further in the same direction. A skip
                // therefore applies only to the first move.
                if (Main._enum_gameState == Main.GameState.Play)
                {
                    if (Main._enum_MatchType == Main.MatchType.EliminationMatch || Main._enum_MatchType == Main.MatchType.TeamEliminationMatch || Main._enum_MatchType == Main.MatchType.HeadsUpEliminationMatch)
                    {
                        // Recursion stops once every player is eliminated. Otherwise it continues
                        // seat by seat until it finds a player who is still in.
                        if (Main.GetPlayerForIndex(Server._turn).m_eliminated && Main.GetEliminatedPlayers().Count < Main._TotalPlayers)
                        {
                            Globals.SwitchTurn(clockwise, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public static Player.Team localTeam = Player.Team.None;
        /// <summary>
        /// Returns the position for the iconframes for the current index.
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <param name="pixels"></param>
        /// <returns></returns>
        public static Vector2 GetIconFramePosition(int playerIndex, bool pixels)
        {
            Vector2 returnPosition = new Vector2();
            try
            {
                returnPosition = GetIndexCenterPosition(playerIndex);
                // Converts the scaled icon frame width from pixels to a fraction of the screen
                // width. Example: a 1280 px screen and a 128 px frame at scale 1 → 0.1, so X moves
                // left by 0.05 to center the frame on the seat.
                float adjust = (float)(1d / Shared.mBounds2D_Screen.Width) * (ImageRectangles.NYN_Images.IconFrame.Width * Main.iconFrameScale);
                returnPosition.X = returnPosition.X - adjust / 2f;
                // Places the frame a fixed 0.14 above the seat center taken from
                // GetIndexCenterPosition.
                returnPosition.Y = returnPosition.Y - 0.14f;
                // Callers choose between the screen-relative form and pixel coordinates.
                if (pixels)
                {
                    returnPosition = Shared.Coordinates_ScreenToPixels_Vector2(returnPosition);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return returnPosition;
        }
        /// <summary>
        /// A side-effect-free copy of SwitchTurn's stepping. It works on the turn parameter and
        /// returns the resulting seat, leaving Server._turn untouched. The wrap examples in
        /// SwitchTurn apply unchanged.
        /// </summary>
        public static int GetNextPlayerID(int turn, bool clockwise, bool skip = false)
        {
            try
            {
                if (skip)
                {
                    if (clockwise)
                    {
                        if (turn + 2 == Main._TotalPlayers + 1)
                        {
                            turn = 1;
                        }
                        else if (turn + 2 == Main._TotalPlayers + 2)
                        {
                            turn = 2;
                        }
                        else
                        {
                            turn = turn + 2;
                        }
                    }
                    else
                    {
                        if (turn - 2 == 0)
                        {
                            turn = Main._TotalPlayers;
                        }
                        else if (turn - 2 == -1)
                        {
                            turn = Main._TotalPlayers - 1;
                        }
                        else
                        {
                            turn = turn - 2;
                        }
                    }
                }
                else if (clockwise)
                {
                    if (turn + 1 == Main._TotalPlayers + 1)
                    {
                        turn = 1;
                    }
                    else
                    {
                        turn++;
                    }
                }
                else
                {
                    if (turn - 1 == 0)
                    {
                        turn = Main._TotalPlayers;
                    }
                    else
                    {
                        turn--;
                    }
                }

                if (Main._enum_gameState == Main.GameState.Play)
                {
                    if (Main._enum_MatchType == Main.MatchType.EliminationMatch || Main._enum_MatchType == Main.MatchType.TeamEliminationMatch || Main._enum_MatchType == Main.MatchType.HeadsUpEliminationMatch)
                    {
                        // Uses the same elimination pass as SwitchTurn, recursing one seat at a
                        // time in the same direction with skip off until it reaches a player still
                        // in, or until all are eliminated.
                        if (Main.GetPlayerForIndex(turn).m_eliminated && Main.GetEliminatedPlayers().Count < Main._TotalPlayers)
                        {
                            return GetNextPlayerID(turn, clockwise, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return turn;
        }
        public static Vector2 CenterSpriteFont(Vector2 currentPosition, string text, SpriteFont font)
        {
            // Defaults to screen-relative input, and scale 1 through the next overload.
            return CenterSpriteFont(currentPosition, text, font, true);
        }
        public static Vector2 CenterSpriteFont(Vector2 currentPosition, string text, SpriteFont font, bool relativeToScreen)
        {
            return CenterSpriteFont(currentPosition, text, font, relativeToScreen, 1f);
        }
        /// <summary>
        /// Returns the top-left draw point that centers text on currentPosition. The result works
        /// out to about center − size × scale / 2. Example: text 100 × 20 at scale 0.5 → first
        /// (−50, −10), then +(25, 5) → (−25, −5) from the center.
        /// </summary>
        public static Vector2 CenterSpriteFont(Vector2 currentPosition, string text, SpriteFont font, bool screenCoordinates, float scale)
        {
            Point newPoint = new Point();
            try
            {
                Vector2 textSize = new Vector2();

                // In screen mode the position is converted to pixels, adjusted, and converted
                // back. Otherwise it is taken as pixels and truncated to whole pixels.
                if (screenCoordinates)
                {
                    newPoint = Shared.Vector2ToPoint(currentPosition, Shared.mBounds2D_Screen);
                    textSize = font.MeasureString(text);
                    newPoint.X = newPoint.X - (int)(textSize.X / 2);
                    newPoint.Y = newPoint.Y - (int)(textSize.Y / 2);
                    // Scales below 1 move the point back toward the center by half of (1 − scale)
                    // × size. Scales above 1 push it further out by half of (scale − 1) × size.
                    // Each half is truncated to int.
                    if (scale < 1f)
                    {
                        scale = 1f - scale;
                        newPoint.X = newPoint.X + (int)((textSize.X * scale) / 2);
                        newPoint.Y = newPoint.Y + (int)((textSize.Y * scale) / 2);
                    }
                    else if (scale > 1f)
                    {
                        scale--;
                        newPoint.X = newPoint.X - (int)((textSize.X * scale) / 2);
                        newPoint.Y = newPoint.Y - (int)((textSize.Y * scale) / 2);
                    }
                    return Shared.PointToVector2(newPoint, Shared.mBounds2D_Screen);
                }

                newPoint = new Point((int)currentPosition.X, (int)currentPosition.Y);
                textSize = font.MeasureString(text);
                newPoint.X = newPoint.X - (int)(textSize.X / 2);
                newPoint.Y = newPoint.Y - (int)(textSize.Y / 2);
                if (scale < 1f)
                {
                    scale = 1f - scale;
                    newPoint.X = newPoint.X + (int)((textSize.X * scale) / 2);
                    newPoint.Y = newPoint.Y + (int)((textSize.Y * scale) / 2);
                }
                else if (scale > 1f)
                {
                    scale--;
                    newPoint.X = newPoint.X - (int)((textSize.X * scale) / 2);
                    newPoint.Y = newPoint.Y - (int)((textSize.Y * scale) / 2);
                }

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            // Reached only in pixel mode or after a logged exception. After an exception in screen
            // mode, this returns whatever pixel point had been computed, not a screen-relative
            // value.
            return new Vector2(newPoint.X, newPoint.Y);
        }

        /// <summary>
        /// Retrieves a list of the players signed into the xbox360.
        /// </summary>
        public static List<SignedInGamer> SignedInGamers
        {
            get
            {
                // A new list is built on every access, so callers can change it freely, but each
                // read repeats the enumeration.
                List<SignedInGamer> sGs = new List<SignedInGamer>();
                try
                {
                    foreach (SignedInGamer sG in Gamer.SignedInGamers)
                    {
                        // Null entries from Gamer.SignedInGamers are dropped.
                        if (sG != null)
                        {
                            sGs.Add(sG);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error.Write_Ex(ex);
                }
                // After a logged exception this holds only the gamers collected before the
                // failure.
                return sGs;
            }
        }
    }
}
