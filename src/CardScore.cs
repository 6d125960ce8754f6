/*
 * Ranks a five-card hand as a PokerHands value and maps each rank to a reward time in seconds and
 * a text key. SortAndCalculateHandScore copies and sorts the cards and records each card's sorted
 * position. From the sorted order it derives flush, the two largest same-value groups and
 * straight. It then tests ranks from strongest to weakest and returns the first match. Enum
 * ordinals serve as array indexes and in comparisons such as ph >= THREE_OF_A_KIND, so the
 * declaration order matters.
 */
using Godot;
using System;

public class CardScore
{
    /// <summary>
    /// Declared weakest to strongest, with one array entry per value at the matching ordinal.
    /// </summary>
    public enum PokerHands
    {
        HIGH_CARD,
        ONE_PAIR,
        TWO_PAIR,
        THREE_OF_A_KIND,
        STRAIGHT,
        FLUSH,
        FULL_HOUSE,
        FOUR_OF_A_KIND,
        STRAIGHT_FLUSH,
        ROYAL_FLUSH
    }
    public static float[] handMulti = { 1.01F, 1.05F, 1.25F, 1.5F, 1.75F, 2F, 2.5F, 4F, 5F, 10F };
    /// <summary>
    /// Seconds of ball gains per hand; ROYAL_FLUSH's 86400 is one full day.
    /// </summary>
    public static float[] handAwardSeconds = [20, 30, 60, 120, 150, 200, 300, 600, 3600, 86400];


    public static string GetHandText(PokerHands hand)
    {
        // FLUSH yields "POKER_HAND_Name5".
        return "POKER_HAND_Name" + (int)hand;
    }
    public static float GetHandBallGenTimeReward(PokerHands hand)
    {
        return handAwardSeconds[(int)hand];
    }
  

    public static PokerHands SortAndCalculateHandScore(CardToHand[] hand)
    {
        // The copy leaves the caller's array in dealt order; the same card objects are shared, so
        // MarkSort still reaches them.
        CardToHand[] sortedHand = new CardToHand[CardController.CARDS_IN_A_HAND];
        for (int i = 0; i < CardController.CARDS_IN_A_HAND; i++)
        {
            sortedHand[i] = hand[i];
        }

        // Sorting uses CardToHand's own comparison. The group and straight checks below need equal
        // values adjacent and in ascending order.
        Array.Sort(sortedHand);
        for (int i = 0; i < CardController.CARDS_IN_A_HAND; i++)
        {
            sortedHand[i].MarkSort(i);
        }

        GD.Print(String.Join<CardToHand>(",", sortedHand));

        bool isFlush = true;
        int base_suit = sortedHand[0].suit;
        for (int i = 1; i < CardController.CARDS_IN_A_HAND; i++)
        {
            if (sortedHand[i].suit != base_suit)
            {
                isFlush = false;
                break;
            }
        }

        // Run-length count over sorted values: 3,3,7,7,7 gives runs of 2 then 3, so biggest is 3
        // and second is 2.
        int biggestGroup = 0;
        int secondBiggestGroup = 0;

        int val = sortedHand[0].val;
        int count = 1;
        for (int i = 1; i < CardController.CARDS_IN_A_HAND; i++)
        {
            if (val == sortedHand[i].val)
            {
                count++;
            }
            else
            {
                if (count > biggestGroup)
                {
                    secondBiggestGroup = biggestGroup;
                    biggestGroup = count;
                }
                else if (count > secondBiggestGroup)
                {
                    secondBiggestGroup = count;
                }
                val = sortedHand[i].val;
                count = 1;
            }
        }
        //repeats code to account for the last group
        if (count > biggestGroup)
        {
            secondBiggestGroup = biggestGroup;
            biggestGroup = count;
        }
        else if (count > secondBiggestGroup)
        {
            secondBiggestGroup = count;
        }

        bool isStraight = true;
        int cur_val = sortedHand[0].val;
        bool isAceFaceStraight = false;

        // The sorted values 0,9,10,11,12 also count as a straight, because the consecutive check
        // below cannot see that wrap.
        if (cur_val == 0 && sortedHand[1].val == 9 && sortedHand[2].val == 10 && sortedHand[3].val == 11 && sortedHand[4].val == 12) //if its a face card and then an ace, thats legacy poker for ya ;]
        {
            isAceFaceStraight = true;
        }
        // Each value must be exactly one above the previous, so any pair breaks the straight.
        for (int i = 1; i < CardController.CARDS_IN_A_HAND; i++)
        {
            int localted_cur_val = sortedHand[i].val;
            if (localted_cur_val != cur_val + 1)
            {
                isStraight = false;
                break;
            }
            cur_val = localted_cur_val;
        }
        isStraight |= isAceFaceStraight;

        // Only the 0,9,10,11,12 straight in one suit is royal; other straight flushes fall through
        // to the next check.
        if (isAceFaceStraight && isFlush)
        {
            return PokerHands.ROYAL_FLUSH;
        }
        if (isFlush && isStraight)
        {
            return PokerHands.STRAIGHT_FLUSH;
        }
        if (biggestGroup >= 4) //guarded by poker suit then def better than FH
        {
            return PokerHands.FOUR_OF_A_KIND;
        }
        if (biggestGroup >= 3 && secondBiggestGroup >= 2) //guarded by poker suit, then def better than flush
        {
            return PokerHands.FULL_HOUSE;
        }
        if (isFlush)
        {
            return PokerHands.FLUSH;
        }
        if (isStraight)
        {
            return PokerHands.STRAIGHT;
        }
        if (biggestGroup >= 3) //def better than 2 pair
        {
            return PokerHands.THREE_OF_A_KIND;
        }
        // Reached only with biggest below 3, so a second group of 2 means two pairs.
        if (secondBiggestGroup >= 2)
        {
            return PokerHands.TWO_PAIR;
        }
        if (biggestGroup >= 2)
        {
            return PokerHands.ONE_PAIR;
        }
        return PokerHands.HIGH_CARD;
    }
}
