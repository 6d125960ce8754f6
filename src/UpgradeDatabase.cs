/*
 * Defines the game's fixed upgrade catalogue as two public static arrays that hold every upgrade's
 * settings in one place. Entries in upgradeDatabase are grouped by room, and each entry's fifth
 * argument gives its room, from 0 to 4. Each entry's first argument equals its array position,
 * running from 0 to 231. endIndex marks where each room's group ends, so a room's entries can be
 * found without scanning the whole catalogue. Both arrays are public and writable, so any code can
 * read or change them.
 */
using Godot;
using System;

/// <summary>
/// endIndex[r] is one past room r's last entry and is also the index of the next room's first
/// entry. Room 0 starts at 0, and any later room r starts at endIndex[r-1]. For example, room 2
/// covers indices 97 to 144, which is 48 entries, and it opens with its bribe entry at 97. The
/// group sizes are 37, 60, 48, 44 and 43, which add up to 232, the array length. Inserting an entry
/// shifts every later position, so each later first argument and endIndex value must move with it.
/// Every modifier list is an array, sometimes empty, and never null.
/// </summary>
public class UpgradeDatabase{

	//Determine the Upgrade index at the end of each room
	//This is used to make locking rooms efficient
	public static int[] endIndex = new int[5] { 37, 97, 145, 189, 232 };

	//Store's all the upgrade's information, and variablesmake sure to update this!
	public static UpgradeContainer[] upgradeDatabase = new UpgradeContainer[]
	{
		///////////////////LOTTO ROOM UPGRADES///////////////////////////////////

///OTHER STUFF IN THE ROOM
///Room 1!
new UpgradeContainer(0, "Million Nugget Bribe", "Pay off Verminious the Giant Rat, unlocking the next room!", 0, 0, 1000000, 1, 1,
     false, -1, false, 
	new AttributeModifier[] 
	{
	}
),

///COLUMN ONE STUFF, GOLD GENERATION
new UpgradeContainer(1, "Better Nuggets", "All gold nuggets are worth +$0% more", 0, 0, 8, 0.2 + 1, 25,
	false, -1, false,
	new AttributeModifier[]
	{
		new AttributeModifier(2, 0, 1, 1, 0),
	}
),
new UpgradeContainer(2, "Valuable Nuggets", "All gold nuggets are worth +$0% more", 0, 0, 100, 0.3 + 1, 25,
	false, 1, false,
	new AttributeModifier[]
	{
		new AttributeModifier(2, 0, 1, 3, 0),
	}
),
new UpgradeContainer(3, "Expensive Nuggets", "All gold nuggets are worth +$0% more", 0, 0, 7000, 0.75 + 1, 20,
	false, 2, false,
	new AttributeModifier[]
	{
		new AttributeModifier(2, 0, 1, 10, 0),
	}
),
new UpgradeContainer(4, "Priceless Nuggets", "All gold nuggets are worth +$0% more", 0, 0, 10000000, 2.5 + 1, -1,
	false, 3, false,
	new AttributeModifier[]
	{
		new AttributeModifier(2, 0, 1, 20, 0)
	}
),
new UpgradeContainer(5, "Shiny Nuggets", "All gold nuggets are $0x more valuable", 0, 0, 4000000, 0.45 + 1, 40,
	false, 2, false,
	new AttributeModifier[]
	{
		new AttributeModifier(3, 0, 1, 0.02, 0)
	}
),
new UpgradeContainer(6, "Glittering Nuggets", "All gold nuggets are $0x more valuable", 0, 0, 1000000000, 0.85 + 1, 30,
	false, 5, false,
	new AttributeModifier[]
	{
		new AttributeModifier(3, 0, 1, 0.05, 0)
	}
),
new UpgradeContainer(7, "Brilliant Nuggets", "All gold nuggets are $0x more valuable", 0, 0, 2500000000000, 1.8 + 1, 20,
	false, 6, false,
	new AttributeModifier[]
	{
		new AttributeModifier(3, 0, 1, 0.1, 0)
	}
),
new UpgradeContainer(8, "Immaculate Nuggets", "All gold nuggets are $0x more valuable", 0, 0, 5000000000000000, 4 + 1, -1,
	false, 7, false,
	new AttributeModifier[]
	{
		new AttributeModifier(3, 0, 1, 0.2, 0)
	}
),


///MULTI DROP STUFF
new UpgradeContainer(9, "Double Drop", "+$0% Chance to spawn 2 gold nuggets", 0, 0, 3250, 0.3 + 1, 30,
	false, 23, false,
	new AttributeModifier[]
	{
		new AttributeModifier(13, 0, 2, 1, 10),
	}
),
new UpgradeContainer(10, "Triple Drop", "+$0% Chance to spawn 3 gold nuggets instead of 2", 0, 0, 50000000, 0.8 + 1, 60,
	false, 9, false,
	new AttributeModifier[]
	{
		new AttributeModifier(14, 0, 2, 1, 20),
	}
),
new UpgradeContainer(11, "Quad Drop", "+$0% Chance to spawn 4 gold nuggets instead of 3", 0, 0, 100000000000, 1.5 + 1, 75,
	false, 10, false,
	new AttributeModifier[]
	{
		new AttributeModifier(15, 0, 2, 1, 25),
	}
),

///QOL UPGRADES
new UpgradeContainer(12, "Gold Shop Coupon", "All upgrades in this here Gold Shop are $0% cheaper", 0, 0, 1500000, 0.65 + 1, -1,
	false, 32, false,
	new AttributeModifier[]
	{
		new AttributeModifier(0, 0, 2, 9900, 5000),
	}
),

new UpgradeContainer(13, "Ye Olde Shoppe Bonus", "+1% Gold Value for every Upgrade LV in this here gold shop. Total Bonus: $0x", 0, 0, 10000000, 5, 1,
	true, 3, false,
	new AttributeModifier[0]
),

///BULLSEYE AIMING, SCORE BOOSTS
new UpgradeContainer(14, "Bigger Bullseye", "$0x Bullseye Size", 0, 0, 30, 0.6817928305 + 1, -1,
	false, 1, false,
	new AttributeModifier[]
	{
		new AttributeModifier(6, 0, 3, 1.291, 0),
	}
),


//COLUMN 3 - SUPER BULLSEYES
new UpgradeContainer(15, "Super Bullseye", "Adds a new SUPER Bullseye Zone", 0, 0, 125, 7 + 1, -1,
	true, 14, false,
	new AttributeModifier[]
	{
		new AttributeModifier(7, 0, 1, 1, 0),
	}
),

//COLUMN 4 - ACCELERATOR UPGRADES
new UpgradeContainer(16, "Fancy Flights", "Upgrade the flight of all your darts, making them all drop $0x more gold", 0, 0, 400, 14 + 1, 9,
	false, 1, false,
	new AttributeModifier[0]
),
new UpgradeContainer(17, "Auto Throw", "Automatically throw darts every $0 seconds, even when you're in a different room!", 0, 0, 65000, 0 + 1, 1,
	false, 18, false,
	new AttributeModifier[0]
),
new UpgradeContainer(18, "Quick Throw", "You can throw darts +$0% faster. This applies to Auto Throw too!", 0, 0, 8000, 9999 + 1, 3,
	false, 23, false,
	new AttributeModifier[]
	{
		new AttributeModifier(8, 0, 1, 0.5, 0),
	}
),


//RATTLING GUNNER
new UpgradeContainer(19, "Rattling Gunner", "Befriend the Rattling Gunner, who automatically shoots mini darts! Upgrade their firing rate for better passive income!", 0, 0, 3000, 0 + 1, 1,
	true, 15, false,
	new AttributeModifier[0]
),
new UpgradeContainer(20, "Faster Machinery", "The Rattling Gunner shoots +$0% faster", 0, 0, 100, 0.1 + 1, 200,
	false, 19, false,
	new AttributeModifier[]
	{
		new AttributeModifier(9, 0, 1, 0.05, 0),
	}
),
new UpgradeContainer(21, "Turbo Machinery", "The Rattling Gunner shoots an extra +$0% faster", 0, 0, 30000, 2 + 1, -1,
	false, 20, false,
	new AttributeModifier[]
	{
		new AttributeModifier(9, 0, 1, 0.3, 0),
	}
),
new UpgradeContainer(22, "Precision Machinery", "The Rattling Gunner has a $0% higher chance of hitting bullseyes", 0, 0, 1250000, 1.1 + 1, 50,
	false, 20, false,
	new AttributeModifier[]
	{
		new AttributeModifier(10, 0, 2, 0.9, 25),
	}
),


//COLUMN 5
//MULTI THROW
new UpgradeContainer(23, "Multi Throw", "You throw an additional dart!", 0, 0, 1000, 74 + 1, 4,
	true, 2, false,
	new AttributeModifier[]
	{
		new AttributeModifier(11, 0, 1, 1, 0),
	}
),

//SHADOW DIMENSION UNLOCK
new UpgradeContainer(24, "Shadow Realm", "Unlocks the Shadow Realm, where you must defeat the bosses for permanent gold multipliers", 0, 0, 6666666, 0 + 1, 1,
	true, 34, false,
	new AttributeModifier[0]
),

//SHADOW DIMENSION UPGRADES
new UpgradeContainer(25, "Extended Stay", "Visits to the Shadow Realm are +$0 seconds longer", 0, 0, 10000000, 4 + 1, 20,
	false, 24, false,
	new AttributeModifier[]
	{
		new AttributeModifier(12, 0, 1, 1, 0),
	}
),
new UpgradeContainer(26, "Well Rested", "Every 5 minutes you don't enter the Shadow Realm gives 1 mark. Each mark boosts Damage by +$0%", 0, 0, 250000000, 24 + 1, 10,
	false, 25, false,
	new AttributeModifier[]
	{
		new AttributeModifier(16, 0, 1, 0.1, 0),
	}
),

//MAGICIAN MOUSEY
new UpgradeContainer(27, "Magician Mousey", "Befriend the Magician Mousey! Click on them to start studying powerful upgrades!", 0, 0, 25000, 0 + 1, 1,
	true, 19, false,
	new AttributeModifier[0]
),
new UpgradeContainer(28, "Damage Studies", "+$0% damage in the Shadow Realm per Rank of your Magician Mousey. Total Bonus: +$1%", 0, 0, 5000000000, 999 + 1, -1,
	false, 31, false,
	new AttributeModifier[]
	{
		new AttributeModifier(5, 0, 1, 0.01, 0),
	}
),
new UpgradeContainer(29, "Wealth Studies", "Boost currency gain in ALL rooms, not just gold from darts, by $0x", 0, 0, 2500000, 9 + 1, 50,
	true, 30, false,
	new AttributeModifier[]
	{
		new AttributeModifier(3, 1, 1, 0.2, 0),
		new AttributeModifier(30, 1, 1, 0.2, 0),
		new AttributeModifier(54, 1, 1, 0.2, 0),
		new AttributeModifier(63, 1, 1, 0.2, 0),
		new AttributeModifier(78, 1, 1, 0.2, 0),
	}
),
new UpgradeContainer(30, "Experience Studies", "The Magician Mousey has a $0% chance to gain 2x EXP from Fire Darts", 0, 0, 30000, 2.5 + 1, 10,
	false, 27, false,
	new AttributeModifier[]
	{
		new AttributeModifier(87, 0, 1, 0.1, 0),
	}
),
new UpgradeContainer(31, "Psychic Studies", "Boosts the Bar Fill Rate for Pachi and Gacha Rooms by +$0% so they fill up faster!", 0, 0, 100000000, 6.5 + 1, 20,
	false, 29, false,
	new AttributeModifier[]
	{
		new AttributeModifier(115, 0, 1, 0.1, 0),
	}
),

///SUPER PACHINUGGET STUFF
new UpgradeContainer(32, "Trial Mode", "Unlocks Trial Mode. Throw 9 darts, and get a permanent Gold Multiplier based on your best score!", 0, 0, 5000, 0 + 1, 1,
	true, 16, false,
	new AttributeModifier[0]
),
new UpgradeContainer(33, "Trial Mode Booster", "All darts thrown during Trial mode are worth +$0% more score!", 0, 0, 80000, 79 + 1, 50,
	false, 32, false,
	new AttributeModifier[]
	{
		new AttributeModifier(17, 0, 1, 0.25, 0),
	}
),

//RATATOOIE
new UpgradeContainer(34, "Ratatooie's Secret Shop", "Click on little Ratatooie to open his Shop! He only accepts Platinum, earned by playing Trial Mode!", 0, 0, 3500000, 0 + 1, 1,
	false, 17, false,
	new AttributeModifier[0]
),

new UpgradeContainer(35, "Platinum Surge", "All platinum is worth +$0% more. Platinum value is based on the score of your Trial Darts.", 0, 0, 4000000, 1.15 + 1, -1,
	false, 34, false,
	new AttributeModifier[]
	{
		new AttributeModifier(1, 0, 1, 0.25, 0),
	}
),

//BRIDGE TO MONEY
new UpgradeContainer(36, "Gold to Money Conversion", "Earn $0x more Money in the Lotto Room! Always come back and upgrade this!", 0, 0, 25000, 0.3 + 1, -1,
	true, 0, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 1, 1, 0.1, 0),
	}
),
//END LOTTO ROOM//END LOTTO ROOM//END LOTTO ROOM
//END LOTTO ROOM//END LOTTO ROOM//END LOTTO ROOM
	///////////////////LOTTO ROOM UPGRADES///////////////////////////////////

	///////////////////MONEY ROOM UPGRADES///////////////////////////////////
	///UNLOCK
	new UpgradeContainer(37, "Million Dollar Bribe", "Pay off Gorgon the Bullfrog, unlocking the next room!", 0, 1, 1000000, 1, 1,
	false, -1, false, 
	new AttributeModifier[0]
),

	///THE GREEN TICKET
	new UpgradeContainer(38, "Unlock Green Ticket", "Unlocks the Money Maze Madness Ticket! Rack up dollar symbols, and avoid monsters!", 0, 1, 200, 1, 1,
	true, 44, false, 
	new AttributeModifier[0]
),
	///PURPLE TICKET
	new UpgradeContainer(39, "Unlock Purple Ticket", "Unlocks the High Roller Heist Ticket! Try to find gems without getting detected!", 0, 1, 12000, 1, 1,
	true, 80, false, 
	new AttributeModifier[0]
),
	
	//BLUE TICKET
	new UpgradeContainer(40, "Unlock Blue Ticket", "Unlocks the Starry Night Delight Ticket! Find a full column of Snowflakes to win!", 0, 1, 150000, 1, 1,
	true, 39, false, 
	new AttributeModifier[0]
),

	//GREY TICKET
	new UpgradeContainer(41, "Unlock Grey Ticket", "Unlocks the Super Celestial Riches Ticket! Get paid based on the biggest Celestial Body revealed!", 0, 1, 100000000, 1, 1,
	true, 40, false, 
	new AttributeModifier[0]
),

	///////////////////ORANGE LINE
	///COLUMN 1
	//////ORANGE COMMON UPGRADES
	///WIDER
	new UpgradeContainer(42, "Wider Orange Tickets", "Your orange Crazy Cash Circles tickets now come with +$0 more columns to scratch off!", 1, 1, 12, 8.7 + 1, 7,
	false, 44, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(31, 0, 1, 1, 0),
	}
),
	
	///HEIGHTENED
	new UpgradeContainer(43, "Taller Orange Tickets", "Your orange Crazy Cash Circles tickets now come with +$0 more rows to scratch off!", 1, 1, 17000, 499 + 1, 2,
	false, 47, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(32, 0, 1, 1, 0),
	}
),

	///////////////////ORANGE LINE
	///COLUMN 2
	///ORANGE NUMBER UPGRADES
	new UpgradeContainer(44, "More Orange Numbers", "Unlocks a new possible prize 'Number' on your Orange Tickets! The largest possible number is currently $0", 0, 1, 4, 4.5 + 1, -1,
	false, 87, false, 
	new AttributeModifier[0]
),

	///BETTER MULTIS
	new UpgradeContainer(45, "Orange Multipliers", "Unlocks a new possible prize 'Multi' on Orange Tickets! The highest possible multi is currently $0x", 0, 1, 25, 399 + 1, 4,
	false, 42, false, 
	new AttributeModifier[0]
),

	///BETTER NUMBER LUCK
	new UpgradeContainer(46, "Number Luck", "Increases chance of getting better prize Numbers on your Orange Tickets by +$0%", 0, 1, 15, 0.62 + 1, -1,
	false, 44, false, 
	new AttributeModifier[0]
),

	///BETTER MULTI LUCK
	new UpgradeContainer(47, "Multi Luck", "Increases chance of getting better prize Multi on your Orange Tickets by +$0% ", 0, 1, 3500, 0.85 + 1, -1,
	false, 45, false, 
	new AttributeModifier[0]
),
////////END ORANGE LINE////

	///////////////////GREEN LINE
	///COLUMN 1
	///////COMMON GREEN UPGRADES
	///WIDER GRIDS
	new UpgradeContainer(48, "Wider Green Tickets", "Your green Money Maze Madness tickets now come with +$0 more columns to scratch off!", 2, 1, 400, 7 + 1, 6,
	false, 52, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(33, 0, 1, 2, 0),
	}
),
	///HEIGHTENED GRIDS
	new UpgradeContainer(49, "Taller Green Tickets", "Your green Money Maze Madness tickets now come with +$0 more rows to scratch off!", 1, 1, 8000, 399 + 1, 3,
	false, 48, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(34, 0, 1, 1, 0),
	}
),

	///////////////////GREEN LINE
	///COLUMN 2
	///////COMMON GREEN UPGRADES
	///EXTRA LIFE
	new UpgradeContainer(50, "Extra Life", "Start with +$0 extra lives when scratching off Green Tickets", 1, 1, 750, 9 + 1, 15,
	false, 48, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(35, 0, 1, 1, 0),
	}
),

	///////////////////GREEN LINE///////////
	///COLUMN 3
	///////MONEY SYMBOL UPGRADE
	///BIGGER DOLLAR SIGN
	new UpgradeContainer(51, "Big Time Dollar Sign", "Unlock a new Dollar symbol reward on Green Tickets, they can now be up to $0x", 0, 1, 2500, 4 + 1, 8,
	false, 52, false, 
	new AttributeModifier[0]
),
	
	///BIGGER DOLLAR SIGNS
	new UpgradeContainer(52, "Dollar Valuation", "Boost the base value of Dollar symbols in your Green Tickets by +$0%", 0, 1, 100, 0.37 + 1, -1,
	false, 38, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(36, 0, 1, 1.5, 0),
	}
),

///monster block chance
new UpgradeContainer(53, "Block I", "Increases the chance to Block damage from the GHOST monster to $0%", 0, 1, 20000, 0.2 + 1, 50,
    false, 50, false, new AttributeModifier[0]),
new UpgradeContainer(54, "Block II", "Increases the chance to Block damage from the BANDIT monster to $0%", 0, 1, 125000, 0.3 + 1, 50,
    false, 53, false, new AttributeModifier[0]),
new UpgradeContainer(55, "Block III", "Increases the chance to Block damage from the MIMIC BAG monster to $0%", 0, 1, 1500000, 0.35 + 1, 50,
    false, 54, false, new AttributeModifier[0]),
new UpgradeContainer(56, "Block IV", "Increases the chance to Block damage from the LORD SNAKE monster to $0%", 0, 1, 7000000, 0.4 + 1, 50,
    false, 55, false, new AttributeModifier[0]),
new UpgradeContainer(57, "Block V", "Increases the chance to Block damage from the UNDEAD ASSASSIN monster to $0%", 0, 1, 40000000, 0.5 + 1, 50,
    false, 56, false, new AttributeModifier[0]),





	////// PURPLE UPGRADES /////
	new UpgradeContainer(58, "Wider Purple Ticket", "Your purple High Roller Heist tickets now come with +$0 more columns to scratch off!", 0, 1, 60000, 14 + 1, 8,
	false, 70, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(37, 0, 1, 1, 0),
	}
),
	
	///HEIGHTENED GRIDS
	new UpgradeContainer(59, "Heightened Purple Ticket", "Your purple tickets now have +$0 rows, each with a new gem worth more money but at higher risk!", 0, 1, 15000, 9 + 1, 4,
	false, 39, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(38, 0, 1, 1, 0),
	}
),
///EXTRA LIFE
	new UpgradeContainer(60, "Get Out of Jail Free", "Start with +$0 extra life on Purple Tickets", 1, 1, 40000, 11.5 + 1, 10,
	false, 64, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(39, 0, 1, 1, 0),
	}
),

///////DIPLOMATIC IMMUNITY
	new UpgradeContainer(61, "Diplomatic Immunity", "The first detection on EACH row is blocked, meaning no life lost!", 0, 1, 80000, 0 + 1, 1,
	true, 60, false,
	new AttributeModifier[0]
),

///MASTER GEMERALD
	new UpgradeContainer(62, "Master Gemerald", "You can now find Master Gems, which each act as 2x Multipliers for the entire ticket!", 0, 1, 125000, 0 + 1, 1,
	false, 58, false,
	new AttributeModifier[0]
),

///PLANNING AHEAD UPGRADES
//PLANNING 1
	new UpgradeContainer(63, "Planning I", "Boosts chance of successfully finding a gem on 1st row to $0%", 0, 1, 5000, 0.5 + 1, -1,
	false, 59, false,
	new AttributeModifier[0]
),
//PLANNING 2
	new UpgradeContainer(64, "Planning II", "Boosts chance of successfully finding a gem on 2nd row to $0%", 0, 1, 8000, 0.4 + 1, -1,
	false, 63, false,
	new AttributeModifier[0]
),
//PLANNING 3
	new UpgradeContainer(65, "Planning III", "Boosts chance of successfully finding a gem on 3rd row to $0%", 0, 1, 30000, 0.38 + 1, -1,
	false, 64, false,
	new AttributeModifier[0]
),
//PLANNING 4
	new UpgradeContainer(66, "Planning IV", "Boosts chance of successfully finding a gem on 4th row to $0%", 0, 1, 1200000, 0.35 + 1, -1,
	false, 65, false,
	new AttributeModifier[0]
),
//PLANNING 5
	new UpgradeContainer(67, "Planning V", "Boosts chance of successfully finding a gem on 5th row to $0%", 0, 1, 8000000, 0.32 + 1, -1,
	false, 66, false,
	new AttributeModifier[0]
),
//PLANNING 6
	new UpgradeContainer(68, "Planning VI", "Boosts chance of successfully finding a gem on 6th row to $0%", 0, 1, 100000000, 0.3 + 1, -1,
	false, 67, false,
	new AttributeModifier[0]
),

	////// END PURPLE UPGRADES //

	new UpgradeContainer(69, "Masterful Finds", "Boost the chance of finding Master Gems by +$0%", 25, 1, 1500000, 0.4 + 1, 75,
	false, 62, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(40, 0, 1, 0.002, 0),
	}
),

	new UpgradeContainer(70, "Fancy Gems", "Gems can now have up to +$0 Facets. Each one multiplies the value of that gem by 1.30x", 0, 1, 45000, 1 + 1, 10,
	false, 59, false, 
	new AttributeModifier[0]
),

	////// BLUE UPGRADES /////
	///WIDER
	new UpgradeContainer(71, "Wider Blue Tickets", "Your blue Starry Night Delight tickets now come with +$0 more columns to scratch off!", 0, 1, 2500000, 9 + 1, 7,
	false, 74, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(41, 0, 1, 1, 0),
	}
),

	///INSTA WIN
	///UNLOCK INSTA WIN!
	new UpgradeContainer(72, "Instant Wins", "You can now find Insta Win symbols on blue tickets, which automatically win you the prize!", 0, 1, 3000000, 0 + 1, 1,
	false, 71, false, 
	new AttributeModifier[0]
),
	///IMPROVE ODDS
	new UpgradeContainer(73, "Feeling Lucky", "Increase odds of finding an insta-win symbol by +$0%", 20, 1, 4000000, 1.1 + 1, 25,
	false, 72, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(42, 0, 1, 0.002, 0),
	}
),

	///BETTER PRIZES
	new UpgradeContainer(74, "Better Prizes", "Unlocks a new possible prize 'Number' on your Blue Tickets! The largest possible prize is currently $0", 0, 1, 1000000, 2.5 + 1, 16,
	false, 40, false, 
	new AttributeModifier[0]
),

	///BETTER NUMBERS
	new UpgradeContainer(75, "Better Luck", "Increase the chance of getting better prize Numbers on your Blue Tickets by +$0%", 0, 1, 3000000, 0.75 + 1, 100,
	false, 74, false, 
	new AttributeModifier[0]
),
	////// END BLUE UPGRADES /////

	////// GREY UPGRADES /////
	///WIDER
	new UpgradeContainer(76, "Wider Grey Ticket", "Your grey Super Celestial Riches tickets now come with +$0 more columns to scratch off!", 0, 1, 75000000, 9 + 1, 7,
	false, 78, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(43, 0, 1, 1, 0),
	}
),
	///HEIGHTENED GRIDS
	new UpgradeContainer(77, "Heightened Grey Ticket", "Your grey Super Celestial Riches tickets now come with +$0 more rows to scratch off!", 0, 1, 150000000, 9 + 1, 4,
	false, 76, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(44, 0, 1, 1, 0),
	}
),
	///UNLOCK MOON SYMBOL
	new UpgradeContainer(78, "New Celestial Symbol", "Unlocks a brand new Symbol for your grey tickets! Your best possible prize is currently the $0 symbol!", 0, 1, 75000000, 2.5 + 1, 19,
	false, 41, false, 
	new AttributeModifier[0]
),

	///BETTER SYMBOLS!
	new UpgradeContainer(79, "Better Luck", "Increases chance of getting better Symbols on your Grey Tickets by +$0%", 0, 1, 500000000, 1 + 1, -1,
	false, 78, false, 
	new AttributeModifier[0]
),
	////// END GREY UPGRADES /////


	///PURPLE ACCOUNTANT
	new UpgradeContainer(80, "Accountant Toad", "Befriend the Accountant Toad! Every $1 seconds, they'll generate money equal to $0% of your Best Wins from ALL ticket types!", 0, 1, 1500, 0 + 1, 1,
	true, 38, false, 
	new AttributeModifier[0]
),
	
	new UpgradeContainer(81, "Maxed out ROTH IRA", "The Accountant Toad generates +$0% more of ALL your Best Wins than before!", 0, 1, 500, 0.71 + 1, 100,
	false, 80, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(45, 0, 1, 0.01, 0),
	}
),
	///BLUE ABACUS LVs
	new UpgradeContainer(82, "Abacus Frog", "Befriend the Abacus Frog! You now get EXP by playing tickets, and each LEVEL UP boosts the money made on that ticket forever!", 0, 1, 40000, 0 + 1, 1,
	true, 39, false, 
	new AttributeModifier[0]
),
	
	new UpgradeContainer(83, "Fast Learner", "All Tickets gain $0% more Abacus EXP!", 25, 1, 20000, 5 + 1, -1,
	false, 82, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(48, 0, 1, 0.25, 0),
	}
),

	new UpgradeContainer(84, "Learning to Win", "Each Abacus level now boosts money earned by ALL tickets! For example, leveling up Orange would help Green! Total Bonus: $0x", 1, 1, 1750000, 11.5 + 1, 1,
	false, 83, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(49, 0, 1, 0.01, 0),
	}
),

///JACKPOT FIND EVERYWHERE
	new UpgradeContainer(85, "Jackpot!", "You can now find Jackpot Symbols on all Tickets! Find 3 Jackpot Symbols at once to win a powerful prize!", 0, 1, 777, 0 + 1, 1,
	true, 88, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(86, "Jackpot for everyone", "Boosts the chance of finding a Jackpot symbols by +$0%", 0.5f, 1, 10000, 19 + 1, 3,
	false, 85, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(47, 0, 1, 0.5, 0),
	}
),

///BONUS MONEY BOOSTS
	new UpgradeContainer(87, "Money Boost", "All ticket prizes are worth +$0% more money", 0.1, 1, 6, 0.3 + 1, 10,
	false, -1, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 0.1, 0),
	}
),
	new UpgradeContainer(88, "Big Money Boost", "All ticket prizes are worth +$0% more money", 0.2, 1, 100, 0.27 + 1, 20,
	false, 87, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 0.2, 0),
	}
),
	new UpgradeContainer(89, "Super Money Boost", "All ticket prizes are worth +$0% more money", 0.5f, 1, 15000, 0.4 + 1, 20,
	false, 85, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 0.5, 0),
	}
),
	new UpgradeContainer(90, "Ultra Money Boost", "All ticket prizes are worth +$0% more money", 2, 1, 2000000, 0.63 + 1, 15,
	false, 89, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 2, 0),
	}
),
	new UpgradeContainer(91, "Grand Money Boost", "All ticket prizes are worth +$0% more money", 5, 1, 150000000, 1.7 + 1, 10,
	false, 90, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 5, 0),
	}
),
	new UpgradeContainer(92, "Unparalleled Money Boost", "All ticket prizes are worth +$0% more money", 10, 1, 20000000000, 2.5 + 1, -1,
	false, 91, false,
	new AttributeModifier[]
	{
		new AttributeModifier(30, 0, 1, 10, 0),
	}
),

	//COUPON
	new UpgradeContainer(93, "Money Shop Coupon", "Reduces Costs of all Lotto Shop upgrades by $0%", 0, 1, 1250000, 0.6 + 1, -1,
	false, 59, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(28, 0, 2, 9900, 5000),
	}
),

///CROAKMONSEUR SHOP
	new UpgradeContainer(94, "Croakmonseur's Secret Shop", "Click on little Croakmonseur to open his Shop! He only accepts Buckaroos, earned by revealing golden slots on any ticket!", 0, 1, 3000000, 0 + 1, 1,
	false, 73, false, 
	new AttributeModifier[0]
),

	new UpgradeContainer(95, "Buckaroo Inflation", "All Buckaroo's are worth +$0% more!", 5, 1, 1000000, 0.35 + 1, -1,
	false, 94, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(29, 0, 1, 0.05, 0),
	}
),

///BRIDGE TO PACHI ROOM!
	new UpgradeContainer(96, "Money to Ticket Conversion", "Earn $0x more Tickets in the Pachinko Room!", 4, 1, 50000, 0.3 + 1, -1,
	true, 37, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 1, 1, 0.04, 0),
	}
),

///////////////////////////////////////////////////////////////////////
///////////////////PACHINUGGET STUFF///////////////////////////////////
///////////////////////////////////////////////////////////////////////

///UNLOCK PACHI ROOM
	new UpgradeContainer(97, "Million Ticket Bribe", "Pay off Rimmington the Ram King, which unlocks the next room!", 0, 2, 1000000, 1, 1,
	false, -1, false, 
	new AttributeModifier[0]
),

//SUSHI
	new UpgradeContainer(98, "Tickets to Ribbon Conversion", "Earn $0x more Ribbons in the Sushi Room!", 0, 2, 50000, 0.4 + 1, -1,
	true, 97, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(78, 1, 1, 0.04, 0),
	}
),

////////////// COLUMN 1 ROW 1
	///////ROW TICKET PAYOUT
	new UpgradeContainer(99, "Ticket Payout", "+$0% Ticket Gain", 0, 2, 6, 0.32 + 1, 20,
	false, 111, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 0, 1, 0.03, 0),
	}
),
	new UpgradeContainer(100, "Big Ticket Payout", "+$0% Ticket Gain", 0, 2, 1500, 0.75 + 1, 15,
	false, 99, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 0, 1, 0.05, 0),
	}
),
	new UpgradeContainer(101, "Massive Ticket Payout", "+$0% Ticket Gain", 0, 2, 50000, 1.5 + 1, 10,
	false, 100, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 0, 1, 0.1, 0),
	}
),
	new UpgradeContainer(102, "Giga Ticket Payout", "+$0% Ticket Gain", 0, 2, 1250000, 1.8 + 1, 10,
	false, 101, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 0, 1, 0.5, 0),
	}
),
	new UpgradeContainer(103, "Super Duper Ticket Payout", "+$0% Ticket Gain", 0, 2, 100000000, 2.1 + 1, -1,
	false, 102, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(63, 0, 1, 1, 0),
	}
),

///BIGGER MACHINE
	new UpgradeContainer(104, "Bigger Machine", "Adds a new row of pegs, and new Buckets worth more tickets!", 0, 2, 25, 7 + 1, 12,
	true, 111, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(60, 0, 1, 1, 0),
	}
),

////////////// COLUMN 1 ROW 2
	///RED DICE GAME
	new UpgradeContainer(105, "Red Dice Game", "You can now find Red Dice. Roll a 6 to play the Bonus Game and win a Ticket gain MULTIPLIER!", 0, 2, 500, 9 + 1, 1,
	true, 104, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(106, "More Red Balls", "Start with +$0 more balls in the Red Dice Bonus Game", 0, 2, 100, 1 + 1, -1,
	false, 105, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(68, 0, 1, 1, 0),
	}
),

////////////// COLUMN 1 ROW 3
	///BLUE DICE GAME
	new UpgradeContainer(107, "Blue Dice Game", "You can now find Blue Dice. Roll an 8 to play the Bonus Game and win a Ticket gain MULTIPLIER!", 0, 2, 5000, 9 + 1, 1,
	true, 105, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(108, "More Blue Balls", "Start with +$0 more balls in the Blue Dice Bonus Game", 0, 2, 750, 1.1 + 1, -1,
	false, 107, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(69, 0, 1, 1, 0),
	}
),

////////////// COLUMN 1 ROW 4
	///GREEN DICE GAME
	new UpgradeContainer(109, "Green Dice Game", "You can now find Green Dice. Roll a 10 to play the Bonus Game and win a Ticket gain MULTIPLIER!", 0, 2, 80000, 9 + 1, 1,
	true, 107, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(110, "More Green Balls", "Start with +$0 more balls in the Green Dice Bonus Game", 0, 2, 25000, 1.4 + 1, -1,
	false, 109, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(70, 0, 1, 1, 0),
	}
),

////////////// COLUMN 2
	///MORE BALLS
	new UpgradeContainer(111, "More Balls", "+$0 more balls gained every bar fill", 0, 2, 10, 0.23 + 1, 25,
	false, -1, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(67, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(112, "Even More Balls", "+$0 more balls gained every bar fill", 0, 2, 250, 0.35 + 1, 25,
	false, 111, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(67, 0, 1, 5, 0),
	}
),
	new UpgradeContainer(113, "Many More Balls", "+$0 more balls gained every bar fill", 0, 2, 2500, 0.75 + 1, 25,
	false, 112, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(67, 0, 1, 8, 0),
	}
),
	new UpgradeContainer(114, "Quite a Lot of Balls", "+$0 more balls gained every bar fill", 0, 2, 1500000, 1.8 + 1, -1, 
	false, 113, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(67, 0, 1, 20, 0),
	}
),

	///RANDOM MORE BALLS BOOST
	new UpgradeContainer(115, "Triple 7", "+$0% chance to get 7x more balls than normal when the bar fills", 0, 2, 777777, 2.5 + 1, 100,
	false, 113, false, 
	new AttributeModifier[0]
),

///POKERPIRATE
	new UpgradeContainer(116, "Poker Pirate", "Befriend the Poker Pirate and unlock his Card Game! The better the 5-card hand, the more balls you win!", 0, 2, 40000, 9 + 1, 1,
	true, 107, false, 
	new AttributeModifier[0]
),
//MEM HAND
	new UpgradeContainer(117, "Memorable Hand", "You now win a Ticket gain multiplier based on your best ever Poker Hand!", 0, 2, 50000, 9 + 1, 1,
	true, 116, false, 
	new AttributeModifier[0]
),

////////////// COLUMN 3
	///BALL REFINERIES
	new UpgradeContainer(118, "Bronze Balls", "You can now combine 10 balls into one Bronze Ball worth 10x more Tickets!", 0, 2, 600, 9 + 1, 1,
	true, 99, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(119, "Silver Balls", "You can now combine 100 balls into one Silver Ball worth 100x more Tickets!", 0, 2, 100000, 9 + 1, 1,
	false, 118, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(120, "Gold Balls", "You can now combine 1000 balls into one Gold Ball worth 1,000x more Tickets!", 0, 2, 4000000, 9 + 1, 1,
	false, 119, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(121, "Platinum Balls", "You can now combine 10K balls into one Platinum Ball worth 10,000x more Tickets!", 0, 2, 100000000, 9 + 1, 1,
	false, 120, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(122, "Diamond Balls", "You can now combine 100K balls into one Diamond Ball worth 100,000x more Tickets!", 0, 2, 7500000000, 9 + 1, 1,
	false, 121, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(123, "Lava Ball", "You can now combine 1M balls into one Lava Ball worth 1,000,000x more Tickets!", 0, 2, 250000000000, 9 + 1, 1,
	false, 122, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(124, "Super Balls", "You can now combine 10M balls into one Super Ball worth 10,000,000x more Tickets!", 0, 2, 60000000000000, 9 + 1, 1,
	false, 123, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(125, "Ultra Balls", "You can now combine 100M balls into one Ultra Ball worth 100,000,000x more Tickets!", 0, 2, 100000000000000, 9 + 1, 1,
	false, 124, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(126, "Magnum Balls", "You can now combine 1B balls into one Magnum Ball worth 1,000,000,000x more Tickets!", 0, 2, 5000000000000000, 9 + 1, 1,
	false, 125, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(65, 0, 1, 1, 0),
	}
),

///PEGS GIVE EXP
	new UpgradeContainer(127, "Peg Leveling", "Your Pegs now earn EXP and level up when getting hit by a ball. Balls are worth more Tickets when they hit leveled up pegs!", 0, 2, 150000, 9 + 1, 1,
	true, 133, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(128, "Pegs Be Ballin'", "Boosts the amount of balls you get per bar fill based on the TOTAL LEVEL of all pegs! Total Bonus: $0x", 0, 2, 3500000, 2.5 + 1, 1,
	false, 129, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(129, "Ting Ting Ping", "All pegs gain +$0% more EXP than before!", 0, 2, 500000, 14 + 1, -1,
	false, 127, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(71, 0, 1, 0.1, 0),
	}
),
	new UpgradeContainer(130, "Critical Hit", "Balls have a 0.01% chance to give $0x the normal EXP per hit when hitting a peg.", 0, 2, 1111111, 9 + 1, -1,
	false, 128, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(75, 0, 1, 1000, 0),
	}
),

///BIGGER BALL SPAWNING RADIUS
	new UpgradeContainer(131, "Portable Portal", "You can now click the ball spawn portal and drag it up to $0 spaces away from the center!", 0, 2, 25000000, 49 + 1, 4,
	false, 137, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(119, 0, 1, 1, 0),
	}
),

///PACHI GAME COUPON
	new UpgradeContainer(132, "Red Shop Coupon", "Reduces Costs of all Pachi Shop upgrades by $0%", 0, 2, 20000000, 0.35 + 1, -1,
	false, 139, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(61, 0, 2, 9900, 5000),
	}
),

///BUBBA THE SEAL
	new UpgradeContainer(133, "Bubba the Seal", "Befriend Bubba the Seal, who launches balls into the high value buckets on the left!", 0, 2, 10000, 9 + 1, 1,
	false, 104, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(134, "Penguino's Secret Shop", "Click on little Peppy Penguino to open his Shop! He only accepts Turbo Tickets, earned from Dice Bonus Games!", 0, 2, 4000000, 9 + 1, 1,
	false, 102, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(135, "Turbo Ticket Surge", "+$0% Turbo Ticket Gain", 0, 2, 500000, 0.25 + 1, -1,
    false, 134, false, new AttributeModifier[]
    {
    	new AttributeModifier(62, 0, 1, 0.05, 0),
    }
),

///LEVER AUTOMATION
	new UpgradeContainer(136, "Auto Lever", "Click the Lever to flip it ON or OFF. While ON, you automatically drop 2 balls per second!", 0, 2, 2000, 0 + 1, 1,
	true, 113, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(137, "Overdrive Lever", "Click the Lever AGAIN to turn it into OVERDRIVE, making it drop 6 balls per second!", 0, 2, 5000000, 0 + 1, 1,
	false, 136, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(138, "Quick Fill", "Fill up your Ball Bar +$0% faster!", 0, 2, 250, 0.35 + 1, 100,
	false, 112, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(66, 0, 1, 0.02, 0),
	}
),
	new UpgradeContainer(139, "Lightning Fast Fill", "Fill up your Ball Bar an extra +$0% faster!", 0, 2, 10000000, 3 + 1, -1,
	false, 138, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(66, 0, 1, 0.05, 0),
	}
),

///COLUMN 4
///BUBBA UPGRADES
	new UpgradeContainer(140, "Sergeant General Bubba", "Bubba the Seal can now launch upgraded balls!", 0, 2, 80000, 9 + 1, 1,
	false, 133, false, 
	new AttributeModifier[0]
),
	new UpgradeContainer(141, "Omnipotent Overlord Bubba", "Bubba the Seal can now launch up to three balls at once!", 0, 2, 15000000, 9 + 1, 1,
	false, 140, false, 
	new AttributeModifier[0]
),

///DICE GAME POWER UPS
	new UpgradeContainer(142, "Red Dice Game Power", "Every time you light up a slot during the Red Dice bonus game, you get +$0 extra red balls to drop!", 0, 2, 20000, 4999 + 1, -1,
	false, 106, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(72, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(143, "Blue Dice Game Power", "Opens a new portal at the start of the Blue Dice bonus game, which drops $0 blue balls!", 0, 2, 150000, 3 + 1, -1,
	false, 108, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(73, 0, 1, 1, 0),
	}
),
	new UpgradeContainer(144, "Green Dice Game Power", "Green balls now have an $0% chance to bounce inward and stay alive during the Green Dice bonus game.", 0, 2, 5000000, 14 + 1, 10,
	false, 110, false, 
	new AttributeModifier[]
	{
		new AttributeModifier(74, 0, 1, 0.02, 0),
	}
),

///END PACHI ROOM//END PACHI ROOM//END PACHI ROOM//END PACHI ROOM

///////////////////////////////////////////////////////////////////////
///////////////////SUSHI ROOM STUFF///////////////////////////////
///////////////////////////////////////////////////////////////////////
///UNLOCK SUSHI ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM ROOM
//UNLOCK
	new UpgradeContainer(145, "Million Ribbon Bribe", "Pay off Hivemind the Conglomerate, which unlocks the next room!", 0, 3, 1000000, 0 + 1, 1,
    false, -1, false,
    new AttributeModifier[0]
),

///SUSHI SET LEVEL UP UPGRADES
///EXPLAIN NORMAL SUSHI SPOT
	new UpgradeContainer(146, "Normal Slots", "Adds a new slot to hold Sushi", 0, 3, 250, 0.65 + 1, 58,
    false, 178, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(147, "Double Ribbon Slots", "Adds a new blue slot. Sushi in these generate 2x Ribbons", 0, 3, 5000, 11 + 1, 10,
    false, 179, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(148, "Knowledge Slots", "Adds a new purple slot. Sushi in these generate +1 Knowledge EXP per minute", 0, 3, 200000, 9 + 1, 8,
    false, 166, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(149, "Keeper Slots", "Adds a new green slot. Sushi in these are NOT taken away when resetting, but are subject to a -3 tier reduction.", 0, 3, 100000, 49 + 1, 6,
    false, 180, false,
    new AttributeModifier[0]
),

///SUSHI SHAKERS
	new UpgradeContainer(150, "The Salt Shaker", "Unlocks the Salt Shaker, which gives every sushi on the board a chance to get +1 Tier instantly!", 0, 3, 2000, 1 + 1, 1,
    true, 164, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(151, "The Pepper Shaker", "Unlocks the Pepper Shaker, which gives every sushi on the board a chance to be PERFECTO, doubling its Knowledge bonus!", 0, 3, 30000, 1 + 1, 1,
    true, 165, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(152, "The Melange Shaker", "Unlocks the Melange Shaker, which generates 2 minutes of Ribbon gains instantly!", 0, 3, 200000, 1 + 1, 1,
    true, 151, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(153, "The Saffron Shaker", "Unlocks the Saffron Shaker, which gives you a new random Ribbon Multiplier! It's shown underneath the shaker.", 0, 3, 1500000, 1 + 1, 1,
    true, 152, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(154, "Saffron Shaker Safety", "The Saffron Shaker's Multiplier can no longer get worse when being used.", 0, 3, 25000000, 1 + 1, 1,
    false, 153, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(155, "Extra Shake", "$0% chance to get an additional shaker use every 5 mintues", 10, 3, 10000, 4 + 1, -1,
    false, 150, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(81, 0, 1, 0.1, 0),
    }
),
	new UpgradeContainer(156, "High Quality Saffron", "Improves chances of higher Saffron Shaker multipliers by +$0%", 0.05, 3, 3000000, 2.3 + 1, -1,
    false, 153, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(85, 0, 1, 0.05, 0),
    }
),

///MORE FUEL UPGRADES
///FUEL INCOME
	new UpgradeContainer(157, "Fast Fuel", "Generate +$0 more Fuel per minute", 2, 3, 10, 0.17 + 1, 30,
    false, -1, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(82, 0, 1, 3, 0),
    }
),
	new UpgradeContainer(158, "Quickburn Fuel", "Generate +$0 more Fuel per minute", 10, 3, 1000, 0.29 + 1, 20,
    false, 157, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(82, 0, 1, 10, 0),
    }
),
	new UpgradeContainer(159, "Accelerated Fuel", "Generate +$0 more Fuel per minute", 30, 3, 30000, 0.39 + 1, 20,
    false, 158, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(82, 0, 1, 40, 0),
    }
),
	new UpgradeContainer(160, "High Octane Fuel", "Generate +$0 more Fuel per minute", 100, 3, 2500000, 0.99 + 1, 20,
    false, 159, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(82, 0, 1, 100, 0),
    }
),
	new UpgradeContainer(161, "Supernova Fuel", "Generate +$0 more Fuel per minute", 500, 3, 50000000, 1.25 + 1, -1,
    false, 160, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(82, 0, 1, 500, 0),
    }
),
	new UpgradeContainer(162, "Extended Fuel Tanks", "Boost your Total Fuel Capacity by +$0%", 10, 3, 3000, 0.25 + 1, 20,
    false, 167, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(84, 0, 1, 0.1, 0),
    }
),
	new UpgradeContainer(163, "Overclocked Fuel Reserves", "Boost your Total Fuel Capacity by an extra +$0%", 50, 3, 5000000, 2.5 + 1, -1,
    false, 162, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(84, 0, 1, 0.5, 0),
    }
),

	new UpgradeContainer(164, "Bonus Tab", "Creating a new Sushi now gives a permanent bonus to other rooms! View them all from the new BONUS Tab button.", 0, 3, 100, 1 + 1, 1,
    true, 157, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(165, "Knowledge System", "Creating Sushi now gives them +1 EXP toward leveling up. Sushi Levels give bonuses to various Sushi stats, viewed from the BONUS tab", 0, 3, 15000, 1 + 1, 1,
    true, 150, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(166, "Seared Knowledge", "Get an additional +$0 EXP every time a Sushi is created", 1, 3, 30000, 1.5 + 1, -1,
    false, 165, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(80, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(167, "High Tier Cooking", "You can now tap on the Sushi next to the Fuel Bar to change what Sushi you're cooking!", 0, 3, 1000, 1 + 1, 1,
    true, 178, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(168, "Higher Tier Cooking", "+1 Max Tier of Sushi you can cook by tapping the Sushi next to the Fuel Bar!", 0, 3, 2500, 1.65 + 1, 50,
    true, 167, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(169, "Combo of the East Wind", "When combining sushi, if the sushi to the right is 1 tier lower, it also gets +1 tier. Happens up to $0 times in a row!", 1, 3, 2500000, 29 + 1, 25,
    true, 149, false,
    new AttributeModifier[0]
),

///RIBBONS FROM SUSHI BONUS GENERATORS
	new UpgradeContainer(170, "Prized Ribbons", "+$0% Ribbons earned every minute", 0, 3, 12, 0.14 + 1, 25,
    false, 157, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(78, 0, 1, 0.01, 0),
    }
),
	new UpgradeContainer(171, "Valued Ribbons", "+$0% Ribbons earned every minute", 0, 3, 3000, 0.35 + 1, 25,
    false, 170, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(78, 0, 1, 0.03, 0),
    }
),
	new UpgradeContainer(172, "Esteemed Ribbons", "+$0% Ribbons earned every minute", 0, 3, 50000, 0.67 + 1, 20,
    false, 171, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(78, 0, 1, 0.05, 0),
    }
),
	new UpgradeContainer(173, "Grandiose Ribbons", "+$0% Ribbons earned every minute", 0, 3, 1250000, 1.2 + 1, 20,
    false, 172, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(78, 0, 1, 0.1, 0),
    }
),
	new UpgradeContainer(174, "Virtuoso Ribbons", "+$0% Ribbons earned every minute", 0, 3, 15000000, 2.1 + 1, -1,
    false, 173, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(78, 0, 1, 0.25, 0),
    }
),

///SUSHI GAME COUPON
	new UpgradeContainer(175, "Blue Shop Coupon", "Reduces Costs of all Sushi Shop upgrades by $0%", 0, 3, 5000000, 0.35 + 1, -1,
    false, 169, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(76, 0, 2, 9900, 5000),
    }
),

///BLUMBO THE RED BOW SALESMAN
	new UpgradeContainer(176, "Blumbo's Secret Shop", "Click on little Blumbo to open their shop! They only accept Red Bows, earned from putting sushi in Red Slots!", 0, 3, 2500000, 0 + 1, 1,
    false, 173, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(177, "Red Bow Surge", "All Red Bows earned from Red Slots are worth +$0% more", 10, 3, 1000000, 0.5 + 1, -1,
    false, 176, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(77, 0, 1, 0.1, 0),
    }
),

///TIER DISPLAY
	new UpgradeContainer(178, "Sushi Tier Vision", "Unlocks the TIER button, allowing you to see Tier numbers of all your Sushi.", 0, 3, 350, 0 + 1, 1,
    false, 164, false,
    new AttributeModifier[0]
),

///MOVING SUSHI SPOTS AROUND
	new UpgradeContainer(179, "Movement Mittens", "Unlocks the MITTENS button. When turned on, you can move around Sushi Slots themselves!", 0, 3, 500, 0 + 1, 1,
    false, 146, false,
    new AttributeModifier[0]
),

///SUSHI JANITOR
///GHOST JANITOR
	new UpgradeContainer(180, "Ghost Janitor", "Befriend the Ghost Janitor, who lets you reset your Sushi in exchange for a powerful Janitor Multiplier!", 0, 3, 50000, 0 + 1, 1,
    true, 172, false,
    new AttributeModifier[0]
),
//CLEANING UPGRADES
	new UpgradeContainer(181, "Poppy the Kangaroo Mouse", "Befriend Poppy the Kangaroo Mouse and her Prize Wheel. You get +1 spin every 5 minutes!", 0, 3, 8000, 0 + 1, 1,
    true, 147, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(182, "Clean Fuel", "Janitor's multiplier now also applies to fuel generation", 0, 3, 50000, 0 + 1, 1,
    false, 180, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(183, "Clean Damage", "Janitor's multiplier now also applies to Dart Damage in the Shadow Realm", 0, 3, 2500000, 0 + 1, 1,
    false, 182, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(184, "Clean Generators", "Janitor's multiplier now also applies to Pachi Ball gain", 0, 3, 50000000, 0 + 1, 1,
    false, 183, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(185, "Clean Stuffing", "Janitor's multiplier now also applies to Gacha Stuffing gain", 0, 3, 1000000000, 0 + 1, 1,
    false, 184, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(186, "Double Spin Chance", "$0% chance to get 2 spins on Poppy's Wheel every 5 minutes instead of just 1", 1, 3, 5000, 0.45 + 1, 100,
    false, 181, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(86, 0, 1, 0.01, 0),
    }
),


///RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT//RED SLOT
///RED SLOTS GENERATE RED BOWS
	new UpgradeContainer(187, "Red Bow Slots", "Adds a new Red Slot. Sushi in these slots generate Red Bows, 1 per rank per minute!", 0, 3, 100000, 3.5 + 1, 10,
    false, 176, false,
    new AttributeModifier[0]
),

//GACHA BRIDGE
	new UpgradeContainer(188, "Ribbon to Stuffing Conversion", "Earn +$0% more Stuffing in the Gacha Room!", 0, 3, 300000, 0.5 + 1, -1,
    true, 145, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.04, 0),
    }
),

///END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM
///END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM
///END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM//END SUSHI ROOM

///UNLOCK GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA
///UNLOCK GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA
///UNLOCK GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA GACHA
//UNLOCK

new UpgradeContainer(189, "Million Stuffing Bribe", "Pay off Executor the Doomduck, which unlocks the next room!", 0, 4, 1000000, 0 + 1, 1,
    false, -1, false,
    new AttributeModifier[0]
),

///GACHAPON UNLOCK UPGRADES
	new UpgradeContainer(190, "Yellow Capsules", "Unlocks the Food Gachapon Machine, allowing you to buy Yellow capsules for 2 tokens!", 0, 4, 500, 0 + 1, 1,
    true, 208, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(191, "Green Capsules", "Unlocks the Hat Gachapon Machine, allowing you to buy Green capsules for 5 tokens!", 0, 4, 8000, 0 + 1, 1,
    true, 190, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(192, "Purple Capsules", "Unlocks the Fish Gachapon Machine, allowing you to buy Purple capsules for 10 tokens!", 0, 4, 75000, 0 + 1, 1,
    true, 191, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(193, "Red Capsules", "Unlocks the Obol Gachapon Machine, allowing you to buy Red capsules for 25 tokens!", 0, 4, 500000, 0 + 1, 1,
    true, 192, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(194, "White Capsules", "Unlocks the Candy Gachapon Machine, allowing you to buy White capsules for 100 tokens!", 0, 4, 4000000, 0 + 1, 1,
    true, 193, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(195, "Black Capsules", "Unlocks the Statue Gachapon Machine, allowing you to buy Black capsules for 250 tokens!", 0, 4, 20000000, 0 + 1, 1,
    true, 194, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(196, "Orange Capsules", "Unlocks the Crystal Gachapon Machine, allowing you to buy Orange capsules for 1000 tokens!", 0, 4, 125000000, 0 + 1, 1,
    true, 195, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(50, 0, 1, 1, 0),
    }
),

///TOKEN UPGRADES
	new UpgradeContainer(197, "Faster Tokens", "Your Gacha Token bar fills up +$0% faster!", 0, 4, 15, 0.55 + 1, 25,
    false, 207, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(55, 0, 1, 0.05, 0),
    }
),
	new UpgradeContainer(198, "Quicker Tokens", "Your Gacha Token bar fills up +$0% faster!", 0, 4, 3500, 0.75 + 1, 15,
    false, 201, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(55, 0, 1, 0.15, 0),
    }
),
	new UpgradeContainer(199, "Speedier Tokens", "Your Gacha Token bar fills up +$0% faster!", 0, 4, 40000, 0.9 + 1, 10,
    false, 198, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(55, 0, 1, 0.3, 0),
    }
),
	new UpgradeContainer(200, "Near Instant Tokens", "Your Gacha Token bar fills up +$0% faster!", 0, 4, 2500000, 1.4 + 1, -1,
    false, 199, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(55, 0, 1, 1, 0),
    }
),
	new UpgradeContainer(201, "The Ol' Stringeroo", "You now have a $0% chance to not use up your final Token", 0, 4, 25, 0.6 + 1, 10,
    false, 197, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(106, 0, 1, 0.05, 0),
    }
),

///GUMBALL AND COLLECTION STUFF
	new UpgradeContainer(202, "Bin Goosey", "Befriend the Bin Goosey! He keeps track of your collections, and gives bonuses when you complete a full set!", 0, 4, 12500, 0 + 1, 1,
    true, 207, false,
    new AttributeModifier[0]
),
	new UpgradeContainer(203, "Gumball Goose", "Befriend the Gumball Goose and his Gumball Machine! Buy him some gumballs for powerful permanent bonuses!", 0, 4, 30000, 0 + 1, 1,
    true, 220, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(204, "Double Bubble Gumballs", "$0% chance to get 2 gumballs when buying one", 0, 4, 5000, 0.8 + 1, 20,
    false, 205, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(107, 0, 1, 0.05, 0),
    }
),

	new UpgradeContainer(205, "Rare Gumballs", "Boosts chance to get rarer gumballs", 0, 4, 10000, 0.1 + 1, 50,
    false, 203, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(56, 0, 1, 1, 0),
    }
),

	new UpgradeContainer(206, "Gumball Bonuses", "All gumballs give $0x higher bonuses than before", 0, 4, 40000, 0.5 + 1, 25,
    false, 204, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(108, 1, 1, 0.04, 0),
    }
),

///GACHA PEDESTALS
///MORE INVENTORY SPACE
	new UpgradeContainer(207, "Inventory Slot", "Adds a new inventory slot to store items in", 0, 4, 50, 0.3 + 1, 56,
    false, 227, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(52, 0, 1, 1, 0),
    }
),

	new UpgradeContainer(208, "Pedestal Slot", "Adds a new pedestal to place items on. Gacha items MUST be on pedestals to give their bonus, unless they're a PASSIVE!", 0, 4, 8, 1 + 1, 20,
    true, 227, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(209, "Gilded Pedestals", "Upgrades a pedestal to Gilded status. Items on Gilded Pedestals give 2x their normal bonus!", 0, 4, 2500, 1.5 + 1, 20,
    false, 208, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(210, "Emerald Pedestals", "Upgrades a pedestal to Emerald status. Items on Emerald Pedestals give 3x their normal bonus!", 0, 4, 40000, 1.8 + 1, 20,
    false, 209, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(211, "Sapphire Pedestals", "Upgrades a pedestal to Sapphire status. Items on Sapphire Pedestals give 4x their normal bonus!", 0, 4, 500000, 2.3 + 1, 20,
    false, 210, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(212, "Draconic Pedestals", "Upgrades a pedestal to Draconic status. Items on Draconic Pedestals give 5x their normal bonus!", 0, 4, 5000000, 4 + 1, 20,
    false, 211, false,
    new AttributeModifier[0]
),

///GACHA MECH IMPROVEMENTS
	new UpgradeContainer(213, "Quick Open", "Adds a button to Skip the capsule process for opening Gacha Items!", 0, 4, 4000, 0 + 1, 1,
    true, 201, false,
    new AttributeModifier[0]
),

///NEW STUFFING JAR BOOSTS
	new UpgradeContainer(214, "Gacha Gives Gold", "+$0% gold gain per unique gacha item found. Total bonus = +$1%", 0, 4, 5000, 4 + 1, 1,
    false, 202, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(109, 0, 1, 0.01, 0),
    }
),

	new UpgradeContainer(215, "Gacha Gives Dollars", "+$0% dollars gain per unique gacha item found. Total bonus = +$1%", 0, 4, 10000, 4 + 1, 1,
    false, 214, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(110, 0, 1, 0.01, 0),
    }
),

	new UpgradeContainer(216, "Gacha Gives Stuffing", "+$0% stuffing gain per unique gacha item found. Total bonus = +$1%", 0, 4, 50000, 0 + 1, 1,
    false, 215, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(111, 0, 1, 0.01, 0),
    }
),

	new UpgradeContainer(217, "Gacha Gives Tickets", "+$0% tickets gain per unique gacha item found. Total bonus = +$1%", 0, 4, 100000, 1 + 1, 1,
    false, 216, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(112, 0, 1, 0.01, 0),
    }
),

	new UpgradeContainer(218, "Gacha Gives Ribbons", "+$0% ribbons gain per unique gacha item found. Total bonus = +$1%", 0, 4, 125000, 1 + 1, 1,
    false, 217, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(113, 0, 1, 0.01, 0),
    }
),

///STUFFING VALUE INCREASES
	new UpgradeContainer(219, "Stuffing Gain I", "All stuffing is worth $0x more", 0, 4, 30, 0.4 + 1, 30,
    false, 227, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.01, 0),
    }
),
	new UpgradeContainer(220, "Stuffing Gain II", "All stuffing is worth $0x more", 0, 4, 750, 0.7 + 1, 20,
    false, 219, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.02, 0),
    }
),
	new UpgradeContainer(221, "Stuffing Gain III", "All stuffing is worth $0x more", 0, 4, 15000, 0.9 + 1, 15,
    false, 220, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.05, 0),
    }
),
	new UpgradeContainer(222, "Stuffing Gain IV", "All stuffing is worth $0x more", 0, 4, 60000, 1.4 + 1, 10,
    false, 221, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.1, 0),
    }
),
	new UpgradeContainer(223, "Stuffing Gain V", "All stuffing is worth $0x more", 0, 4, 100000, 2.5 + 1, -1,
    false, 222, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(54, 0, 1, 0.15, 0),
    }
),

///GRONK THE COTTON SELLER
	new UpgradeContainer(224, "Gronk's Secret Shop", "Click on little Gronk to open their shop! They only accept Cotton Candy, earned by getting lucky when trashing any Gacha item!", 0, 4, 40000, 1 + 1, 1,
    false, 230, false,
    new AttributeModifier[0]
),

	new UpgradeContainer(225, "Cotton Candy Surge", "All Cotton Candy earned is worth +$0% more", 0, 4, 50000, 0.4 + 1, -1,
    false, 224, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(53, 0, 1, 0.25, 0),
    }
),

	new UpgradeContainer(226, "Sewing Tickets from Stuffing", "+$0% ticket gain", 0, 4, 1000, 1 + 1, -1,
    false, 220, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(63, 0, 1, 0.25, 0),
    }
),

///Quality Stuffing +% gain
	new UpgradeContainer(227, "Quality Stuffing I", "The Stuffing you find from Trashing items is worth +$0% more", 0, 4, 8, 0.72 + 1, 15,
    false, -1, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(114, 0, 1, 0.02, 0),
    }
),
	new UpgradeContainer(228, "Quality Stuffing II", "The Stuffing you find from Trashing items is worth +$0% more", 0, 4, 250, 1.1 + 1, 12,
    false, 227, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(114, 0, 1, 0.04, 0),
    }
),
	new UpgradeContainer(229, "Quality Stuffing III", "The Stuffing you find from Trashing items is worth +$0% more", 0, 4, 7000, 1.25 + 1, 10,
    false, 228, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(114, 0, 1, 0.06, 0),
    }
),

	new UpgradeContainer(230, "Quality Stuffing IV", "The Stuffing you find from Trashing items is worth +$0% more", 0, 4, 25000, 1.5 + 1, -1,
    false, 229, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(114, 0, 1, 0.1, 0),
    }
),

///GACHA SALE
	new UpgradeContainer(231, "Gacha Sale", "Reduces Costs of all Gacha Shop upgrades by $0%", 0, 4, 150000, 0.45 + 1, -1,
    false, 229, false,
    new AttributeModifier[]
    {
    	new AttributeModifier(51, 0, 2, 9900, 5000),
    }
),

	};
}
