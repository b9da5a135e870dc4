/*
 * Reads the character tables from tab-separated resources into CharacterData rows, skipping the
 * header line of each. Every character row yields up to three booster rows from fixed column
 * groups. Each booster descriptor may carry a filter list that RawFilter splits into key, operator
 * and value. Required columns report through toError, and optional ones fall back to defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Big;

public class CharacterDataParser {

	public static List<BigDouble> ParseCharacterUnlockCosts() {
		var lines = TSVParser.parser.parseResource("character_unlock_cost").Skip(1);
		var costs = lines.Select(line => line.asBigDouble(1, line.toError<BigDouble>())).ToList();
		return costs;
	}

	public static List<CharacterData> ParseCharacterDatas() {
		var lines = TSVParser.parser.parseResource("character_data").Skip(1);
		var datas = lines.Select(line => {
			var data = new CharacterData();
			data.id = line.asInt(0, line.toError<int>());
			data.upgradeCostX = line.asFloat(1, line.toError<float>());
			data.upgradeCostY = line.asFloat(2, line.toError<float>());
			data.upgradeCostC = line.asBigDouble(3, line.toError<BigDouble>());
			// A blank max-level column becomes long.MaxValue, which leaves the level uncapped.
			data.maxLevel = line.asLong(4, _ => long.MaxValue);
			data.gender = line.asEnum<Gender>(5, line.toError<Gender>());
			data.boosterDatas = ParseBoosterDatas(line);
			return data;
		}).ToList();
		return datas;
	}

	public static List<CharacterBoosterData> ParseBoosterDatas(string[] data) {
		// Each booster uses three columns starting at 6, 9 or 12: an X-separated descriptor, the
		// level-up type, and the level-up amount (0 when blank). Blank start columns are skipped,
		// so a row has zero to three boosters.
		var boosterIndices = new[] { 6, 9, 12 };
		return boosterIndices
			.Where(i => data.nonEmpty(i))
			.Select(i => ParseBoosterData(
					data.asCustom(i, s => s.Split("X".ToCharArray()), _ => null),
					data.asEnum<CharacterBoosterLevelUpType>(i + 1, data.toError<CharacterBoosterLevelUpType>()),
					data.asFloat(i + 2, _ => 0)
				)
			)
			.ToList();
	}

	public static CharacterBoosterData ParseBoosterData(string[] parts, CharacterBoosterLevelUpType levelUpType, float levelUp) {
		var type = parts.asEnum<CharacterBoosterType>(0, parts.toError<CharacterBoosterType>());
		var initialAmount = parts.asFloat(1, parts.toError<float>());
		// Descriptor part 2 is an optional |-separated filter list. Blank entries are dropped, so
		// a missing part gives an empty list.
		var filtersRaw = parts.asString(2, _ => string.Empty).Split("|".ToCharArray()).Where(r => r.Trim() != string.Empty).Select(RawFilter.parse).ToList();
        return new CharacterBoosterData() { type=type, levelUpType=levelUpType, initialAmount=initialAmount, levelUpAmount=levelUp, filtersRaw=filtersRaw};
	}
}

public class RawFilter {
	public string key;
	public string op;
	public string value;

	public static RawFilter parse(string input) {
		// The key group stops at the first =, < or >, and Regex.Split returns the captured groups
		// with empty edge strings, which are removed. Example: "level>3" gives level, >, 3.
		var chunks = PATTERN.Split(input);
		var parts = chunks.Where(s => s != string.Empty).ToArray();
		return new RawFilter {
			key = parts[0],
			op = parts[1],
			value = parts[2],
		};
	}

	public override string ToString() {
		return key + op + value;
	}

	public static readonly System.Text.RegularExpressions.Regex PATTERN = new System.Text.RegularExpressions.Regex("([^=<>]*)([=<>])(.*)");
}
