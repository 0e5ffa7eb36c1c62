/*
 * Builds a random tile layout and returns it as a level string: a three-digit time, the top
 * occupied layer, then one short record per tile. CreateLevelData clamps the configured sizes and
 * fills a table of tile kinds. It then shuffles grid cells and places tiles where no placed tile
 * on the same layer is adjacent and the layer below gives support, mirroring each placement unless
 * _isRandom is set. The chosen positions are paired with kinds and written out layer by layer
 * along diagonals. A greedy removal simulation then replays the board 100 times and only logs how
 * often it was cleared. Awake must run first so the ProjectManager component is cached for the
 * logging call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelCreator : MonoBehaviour
{
	/// <summary>
	/// Awake fetches this object's ProjectManager component, which CreateLevelData uses only to log
	/// the encrypted result.
	/// </summary>
	public GameObject ProjectManager;
	/// <summary>
	/// Written as the first digits of the level string with D3, so 90 becomes "090" and values over
	/// 999 widen the prefix.
	/// </summary>
	public int _time;
	/// <summary>
	/// Placement stops once this many positions are filled, and only this many shuffled positions
	/// receive a kind.
	/// </summary>
	public int _paiCount = Data.PAI_TOTAL;
	/// <summary>
	/// Sizes are in whole tiles per axis and in layers; CreateLevelData clamps each to its Data
	/// maximum and writes the clamped value back into the field.
	/// </summary>
	public int _xPaiCount = Data.PAI_WIDTH;
	public int _yPaiCount = Data.PAI_HEIGHT;
	public int _zPaiCount = Data.PAI_FLOOR;
	/// <summary>
	/// When false, each placed tile is mirrored across the grid's centre lines so the layout stays
	/// symmetric; when true, tiles are placed one at a time.
	/// </summary>
	public bool _isRandom;
	/// <summary>
	/// Number of rows in the kind table; rand permutes exactly these rows.
	/// </summary>
	const int _kindCount = 36;
	ProjectManager ProjectManagerScript;

	void Awake()
	{
		ProjectManagerScript = ProjectManager.GetComponent<ProjectManager>();
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public string CreateLevelData()
	{
		// Stays empty if placement fails, and the failure path returns it unchanged.
		var levelDataString = string.Empty;

		// 限界チェック
		if (_paiCount > Data.PAI_TOTAL)
		{
			// Clamping writes back to the public fields, so later calls start from the clamped
			// values.
			_paiCount = Data.PAI_TOTAL;
		}
		if (_xPaiCount > Data.PAI_WIDTH)
		{
			_xPaiCount = Data.PAI_WIDTH;
		}
		if (_yPaiCount > Data.PAI_HEIGHT)
		{
			_yPaiCount = Data.PAI_HEIGHT;
		}
		if (_zPaiCount > Data.PAI_FLOOR)
		{
			_zPaiCount = Data.PAI_FLOOR;
		}

		bool isEven = false; // 偶数配置
		// Positions pack into one int as x_base + z*10000 + row*100 + col; e.g. z=2,row=3,col=4
		// gives 120304. Decoding is only unique while x_count and y_count stay under 100, which the
		// 9 limit keeps (max 17 each).
		int x_base = 100000;
		int x_interval = x_base / 10;
		int z_interval = x_base / 1000;
		// The grid runs in half-tile steps, so n tiles across need 2n-1 cells; e.g. 5 tiles give 9
		// columns. This is why the neighbour check below bars cells only one step away.
		int x_count = _xPaiCount * 2 - 1;
		int y_count = _yPaiCount * 2 - 1;
		// The biases centre the printed coordinates on 8. Columns print as x_bias+col, and rows
		// print flipped as y_bias-row, so row 0 gets the largest value. E.g. _xPaiCount 5 gives
		// x_bias 4 and printed columns 4 to 12.
		int x_bias = 8 - (_xPaiCount - 1);
		int y_bias = 8 + (_yPaiCount - 1);

		List<int> cardTypeList = new List<int>();
		// Parallel arrays: cardTypeCountArray[i] is how many numbered kinds cardTypeArray[i] has,
		// and each of the last two types gets a single table row.
		int[] cardTypeArray = { Data.PAI_MANZU, Data.PAI_SOUZU, Data.PAI_PINZU, Data.PAI_JIHAI, Data.PAI_KISETSU, Data.PAI_HANA };
		int[] cardTypeCountArray = { Data.COUNT_MANZU, Data.COUNT_SOUZU, Data.COUNT_PINZU, Data.COUNT_JIHAI, 1, 1 };
		int[,] cardTypeArray2 = new int[_kindCount, Data.PAI];  // 季節牌は4柄あるので、4要素の二次元配列に格納
		int index = 0;

		// 牌データを１種あたり4つずつ作る
		for (int i = 0; i < cardTypeArray.Length; i++)
		{
			// Regular types fill one row per kind with Data.PAI identical values; e.g. j=2 stores
			// cardTypeArray[i]+30 in every slot of that row.
			if (cardTypeArray[i] < Data.PAI_KISETSU)
			{
				for (int j = 0; j < cardTypeCountArray[i]; j++)
				{
					for (int k = 0; k < Data.PAI; k++)
					{
						cardTypeArray2[index, k] = cardTypeArray[i] + (j + 1) * 10;
					}
					index++;
				}
			}
			else
			{
				// Each special type gets one row of four distinct variants, +10 to +40, in
				// shuffled order, so which variant lands in which slot differs per call.
				int[] ran = { 10, 20, 30, 40 };
				ran = ran.OrderBy(_ => System.Guid.NewGuid()).ToArray();
				for (int l = 0; l < ran.Length; l++)
				{
					cardTypeArray2[index, l] = cardTypeArray[i] + ran[l];
				}
				index++;
			}
		}
		// 配置候補番号決め
		var rand = new int[_kindCount];
		for (int i = 0; i < rand.Length; i++)
		{
			rand[i] = i;
		}
		// Rows are shuffled as whole groups of 4, so cardTypeList keeps each set of four matchable
		// tiles together before placedList is shuffled.
		rand = rand.OrderBy(i => System.Guid.NewGuid()).ToArray();

		//牌配置
		for (int i = 0; i < rand.Length; i++)
		{
			// Rows are appended whole, and the i-th entry of cardTypeList later goes to the i-th
			// shuffled position.
			for (int j = 0; j < Data.PAI; j++)
			{
				cardTypeList.Add(cardTypeArray2[rand[i], j]);
			}
		}

		List<int> placedList = new List<int>();
		int totalRetryCount = 0;
		int totalRetryCountMax = 10;
		int[] placedCount;
		// Each pass of this loop is one complete attempt: list the candidate cells, shuffle them,
		// then try to fill them.
		while (true)
		{
			// Turns true only when placedList reaches _paiCount, which marks the attempt as a
			// success.
			bool retry = false;  // 配置繰り返しフラグ

			// *** 配置できない場所を決める ***
			List<int> remarkablePosition = new List<int>();

			int[] zList = new int[_zPaiCount];
			int[] yList = new int[y_count];
			int[] xList = new int[x_count];
			for (int i = 0; i < _zPaiCount; i++)
			{
				zList[i] = i;
			}
			for (int i = 0; i < y_count; i++)
			{
				yList[i] = i;
			}
			for (int i = 0; i < x_count; i++)
			{
				xList[i] = i;
			}

			for (int z = 0; z < _zPaiCount; z++)
			{
				for (int y = 0; y < y_count; y++)
				{
					for (int x = 0; x < x_count; x++)
					{
						// Zが0の時だけ偶数配置の処理する
						bool isMark = true;
						// Only layer 0 can be thinned. When isEven is set, only its cells with
						// both row and column even remain candidates; every other layer lists
						// every cell.
						if (z == 0 && isEven)
						{
							isMark = ((y % 2 == 0) && (x % 2 == 0));
						}
						if (isMark)
						{
							remarkablePosition.Add(x_base + z * x_interval + y * z_interval + x);
						}
					}
				}
			}
			// 順番にシャッフルを行い、ランダムに配置
			for (int i = 0; i < remarkablePosition.Count; ++i)
			{
				int tmp = remarkablePosition[i];
				// The int overload of Random.Range excludes the maximum, so r covers the whole
				// list and stays in range.
				int r = Random.Range(0, remarkablePosition.Count);
				remarkablePosition[i] = remarkablePosition[r];
				remarkablePosition[r] = tmp;
			}

			int retryCount = 0;
			// Allows up to six passes over the same shuffled candidates, since a cell rejected for
			// lack of support can become valid once the tiles beneath it are placed later in a
			// pass.
			int retryCountMax = 5;

			placedCount = new int[_zPaiCount];

			while (true)
			{
				// 配置を決める
				for (int i = 0; i < remarkablePosition.Count; ++i)
				{
					int position = remarkablePosition[i];
					// Integer division by 10000 recovers the layer; e.g. 120304 gives 20304/10000
					// = 2.
					int z = (position - x_base) / x_interval;

					// 周囲配置チェック
					bool isAround = true;
					// These are the eight cells one step away on the same layer (sides and
					// diagonals). Any placed tile there rejects the cell, so two tiles on one
					// layer always differ by at least two steps in row or column. Tiles on other
					// layers are not checked here.
					List<int> positions = new List<int>();
					positions.Add(position - 1);
					positions.Add(position + 1);
					positions.Add(position - z_interval);
					positions.Add(position + z_interval);
					positions.Add(position - 1 - z_interval);
					positions.Add(position + 1 - z_interval);
					positions.Add(position - 1 + z_interval);
					positions.Add(position + 1 + z_interval);
					foreach (int tmpNum in positions)
					{
						foreach (int num in placedList)
						{
							if (tmpNum == num)
							{
								isAround = false;
								break;
							}
						}
						if (!isAround)
						{
							break;
						}
					}

					// 1つ下に牌があること、もしくは z 基準の牌を標準とするなら　z=0　であること
					bool isDown = false;
					// Support needs one of four patterns on the layer below to be fully placed:
					// the cell straight beneath, both cells one row either side, both cells one
					// column either side, or all four diagonal cells. E.g. a tile bridging two
					// side-by-side tiles passes through the column pattern.
					if (z > 0)
					{
						int positionDown = position - x_interval;
						List<List<int>> setPattern = new List<List<int>>();
						List<int> one = new List<int>();
						one.Add(positionDown);
						setPattern.Add(one);
						List<int> two = new List<int>();
						two.Add(positionDown - z_interval);
						two.Add(positionDown + z_interval);
						setPattern.Add(two);
						List<int> two2 = new List<int>();
						two2.Add(positionDown - 1);
						two2.Add(positionDown + 1);
						setPattern.Add(two2);
						List<int> four = new List<int>();
						four.Add(positionDown - 1 - z_interval);
						four.Add(positionDown + 1 - z_interval);
						four.Add(positionDown - 1 + z_interval);
						four.Add(positionDown + 1 + z_interval);
						setPattern.Add(four);

						foreach (var pattern in setPattern)
						{
							int correctNum = 0;
							foreach (int tmpNum in pattern)
							{
								foreach (int num in placedList)
								{
									if (tmpNum == num)
									{
										correctNum++;
									}
								}
							}
							// Every cell of a pattern must be present; a partial match does not
							// count.
							if (correctNum == pattern.Count)
							{
								isDown = true;
								break;
							}
						}
					}
					else
					{
						isDown = true;
					}

					// 同じ位置が使われていない
					bool isPositionUnused = true;
					foreach (int num in placedList)
					{
						if (position == num)
						{
							isPositionUnused = false;
							break;
						}
					}

					// Passing all three checks places this cell and, in mirrored mode, its mirror
					// images in the same step, so tiles are added in groups of 1, 2 or 4.
					if ((isAround) && (isDown) && (isPositionUnused))
					{
						List<int> masuList = new List<int>();
						masuList.Add(position);

						if (!_isRandom)
						{
							// 対象牌のx軸を求める
							int x = (position - x_base) % x_interval / z_interval;
							// 対象牌のy軸を求める
							int y = (position - x_base) % z_interval;

							int tmpY = x_count - 1 - y;    // yの逆側
							int tmpX = y_count - 1 - x;    // xの逆側
							// With odd sizes the middle row and column map onto themselves; e.g. 7
							// rows give centerX 3, and 7-1-3 is 3 again. That is why those cells
							// need a different partner.
							int centerX = y_count / 2;  // xの中心(中心の場合はこれ)
							int centerY = x_count / 2;  // yの中心(中心の場合はこれ)

							// 反転点を設定する
							if (x == centerX)
							{
								if (y == centerY)
								{ // 中心
									// The centre cell is its own mirror, so it is paired with the
									// cell straight above instead; on the top layer nothing is
									// placed.
									if (z + 1 < _zPaiCount)
									{
										// z満足してからここに来ることが起こり得るため（牌が１枚しかなく対象の牌が中心且つz満たさない）
										masuList.Add(position + x_interval);  // z
									}
									else
									{
										masuList.Clear();
									}
								}
								else
								{
									// On the centre row only the left-right mirror is added, which
									// makes a pair.
									masuList.Add(x_base + z * x_interval + x * z_interval + tmpY);
								}
							}
							else
							{
								if (y == centerY)
								{ // 反転しなくていい位置はないはず
									// On the centre column only the top-bottom mirror is added.
									masuList.Add(x_base + z * x_interval + tmpX * z_interval + y);
								}
								else    // それ以外
								{
									// Four-way groups are skipped when fewer than four slots
									// remain. Pairs and the stacked centre tile can still leave
									// placedList one past _paiCount.
									if (_paiCount < (placedList.Count + 4))
									{
										// 変なマスを選んでしまった場合
										masuList.Clear();
									}
									else
									{
										masuList.Add(x_base + z * x_interval + x * z_interval + tmpY);
										masuList.Add(x_base + z * x_interval + tmpX * z_interval + y);
										masuList.Add(x_base + z * x_interval + tmpX * z_interval + tmpY);
									}
								}
							}
						}

						// 牌設置
						foreach (int pos in masuList)
						{
							placedCount[z]++;
							placedList.Add(pos);
						}

						// Reaching the target ends the pass at once, and the remaining candidates
						// are ignored.
						if (_paiCount <= placedList.Count)
						{
							retry = true;
							break;
						}
					}
				}

				if (retry)
				{
					break;
				}

				// リトライ回数加算
				retryCount++;
				// After six passes without reaching _paiCount this attempt is dropped, and the
				// outer loop reshuffles.
				if (retryCount > retryCountMax)
				{
					break;
				}
			}

			// 成功
			if (retry)
			{
				// Shuffling the positions decides which cell receives which kind, because kinds
				// are then read in order from cardTypeList.
				placedList = placedList.OrderBy(i => System.Guid.NewGuid()).ToList();
				break;
			}
			else    // 失敗
			{
				// A failed layout is discarded whole and a new shuffle is tried; after 11 failures
				// it gives up and returns no level.
				placedList.Clear();

				// リトライ回数加算
				totalRetryCount++;
				if (totalRetryCount > totalRetryCountMax)
				{
					Debug.Log("Error: 設定した[ PaiCount ]が多い");
					return levelDataString;
				}
			}
		}

		// 選ばれた牌リストを配置の牌情報に変換する
		int[,,] masuCardTypes = new int[_zPaiCount, y_count, x_count];
		// Only the first _paiCount positions are read, so kinds are taken as leading whole rows of
		// the shuffled table where the count allows.
		for (int i = 0; i < _paiCount; i++)
		{
			// 牌のx,y,z軸の配列に当てはめる
			int z = (placedList[i] - x_base) / x_interval;
			int x = (placedList[i] - x_base) % x_interval / z_interval;
			int y = (placedList[i] - x_base) % z_interval;

			// The array is indexed [layer, row, column]. Cells never written stay 0, and the > 0
			// checks below treat them as empty.
			masuCardTypes[z, x, y] = cardTypeList[i];
		}

		string levelData = string.Empty;

		// 牌データを生成
		int maxZ = 0;
		for (var i = 0; i < _zPaiCount; i++)
		{
			// j walks the y_count+x_count-1 anti-diagonals. Each walk starts in column 0 or the
			// last row and steps one row up and one column right, so every cell of the layer is
			// visited once. E.g. with 7 rows and 9 columns, j=8 starts at row 6, column 2.
			for (int j = 0; j < (y_count + x_count - 1); j++)
			{
				int x = ((j < y_count) ? j : (y_count - 1));
				int y = ((j < y_count) ? 0 : (j - y_count + 1));

				while (true)
				{
					if (masuCardTypes[i, x, y] > 0)
					{
						// The record is column, row, layer and kind; e.g. x_bias 4, y_bias 11, row
						// 2, column 3, layer 0 and kind 15 give "07090015".
						levelData += string.Format("{0:D2}{1:D2}{2}{3:D3}", x_bias + y, y_bias - x, i, masuCardTypes[i, x, y]);

						if (maxZ < i)
						{
							maxZ = i;
						}
					}
					x--; y++;
					// The walk stops once it passes row 0 or the last column.
					if ((x < 0) || (y >= x_count))
					{
						break;
					}
				}
			}
		}

		// maxZ is the highest layer holding a tile, prefixed as a single digit.
		levelData = maxZ.ToString() + levelData;

		levelDataString = string.Format("{0:D3}{1}", _time, levelData);
		// Only the logged value goes through ProjectManagerScript.Encryption; the returned string
		// is the plain form.
		Debug.Log(ProjectManagerScript.Encryption(levelDataString, false));


		// 解ける最大牌数 -------------------------------------------
		int solvingCount = 0;
		int solvingCountMax = 100;
		bool isErrorHit = false;
		List<int> Result = new List<int>();
		// Each of the 100 trials replays the board from scratch with greedy choices and random
		// tie-breaking. A trial counts as solved only when every tile is removed.
		for (int i = 0; i < solvingCountMax; i++)
		{
			List<int> search = new List<int>();
			for (int z = 0; z < _zPaiCount; z++)
			{
				for (int y = 0; y < y_count; y++)
				{
					for (int x = 0; x < x_count; x++)
					{
						if (masuCardTypes[z, y, x] > 0)
						{
							int position = x_base + z * x_interval + y * z_interval + x;
							search.Add(position);
						}
					}
				}
			}

			string hand = string.Empty;

			List<int> removeSearch = new List<int>();

			while (true)
			{
				// -------------------------------------------
				List<int> erase_aiList = new List<int>();
				for (int j = 0; j < search.Count; j++)
				{
					int pos = search[j];
					// Blocking cells: the first nine are the cell above and its eight neighbours
					// on the next layer. The next three sit two columns left in rows -1, 0 and +1,
					// and the last three sit two columns right. k picks which flag a hit sets.
					int[] core = new int[]
					{
						pos + x_interval,
						pos + x_interval - 1,
						pos + x_interval + 1,
						pos + x_interval - z_interval,
						pos + x_interval + z_interval,
						pos + x_interval - 1 - z_interval,
						pos + x_interval + 1 - z_interval,
						pos + x_interval - 1 + z_interval,
						pos + x_interval + 1 + z_interval,
						pos - 2,
						pos - 2 - z_interval,
						pos - 2 + z_interval,
						pos + 2,
						pos + 2 - z_interval,
						pos + 2 + z_interval
					};
					bool top = false;
					bool left = false;
					bool right = false;
					for (int k = 0; k < core.Length; k++)
					{
						for (int l = 0; l < search.Count; l++)
						{
							if (core[k] == search[l])
							{
								if (k < 9)
								{
									// 上に牌があった
									top = true;
								}
								else if (k < 12)
								{
									// 左に牌があった
									left = true;
								}
								else
								{
									// 右に牌があった
									right = true;
								}
								break;
							}
						}
					}

					// A tile is free when nothing rests on it and at least one side is open.
					if (!top)
					{
						if (!(left && right))
						{
							erase_aiList.Add(pos);
						}
					}
				}

				// With no free tiles the trial ends. It counts as solved only if the board is
				// empty, and a stuck board adds nothing to Result.
				if (erase_aiList.Count == 0)
				{
					if (search.Count == 0)
					{
						solvingCount++;
					}
					break;
				}

				erase_aiList = erase_aiList.OrderBy(j => System.Guid.NewGuid()).ToList();

				// ソートしたデータをディクショナリに格納
				Dictionary<int, List<int>> posListPair = new Dictionary<int, List<int>>();
				foreach (int pos in erase_aiList)
				{
					int tmp_pos = pos - x_base;
					int val = masuCardTypes[tmp_pos / x_interval, tmp_pos % x_interval / z_interval, tmp_pos % z_interval];
					// Kinds at or above Data.PAI_KISETSU group by val/100 rather than val/10, so
					// their variants can share a key; e.g. 520 and 540 both give 5 under /100 but
					// give 52 and 54 under /10.
					int pattern = (val < Data.PAI_KISETSU) ? 10 : 100;
					int outKeyVal = val / pattern;
					if (posListPair.ContainsKey(outKeyVal))
					{
						posListPair[outKeyVal].Add(pos);
					}
					else
					{
						posListPair.Add(outKeyVal, new List<int> { pos });
					}
				}

				// 一致する種類の牌を探して削除
				bool isErase = false;
				foreach (KeyValuePair<int, List<int>> pair in posListPair)
				{
					bool isEraseReady = false;
					// When all four tiles of a key are free, they are removed together. Two free
					// ones are removed only if a pair of that key was already taken; any other
					// count waits for the pair search below.
					switch (pair.Value.Count)
					{
						case 4:
							isEraseReady = true;
							hand += string.Format("[4 erase] {0}\n", pair.Key * 10);
							break;
						case 2:
							if (removeSearch.Contains(pair.Key))
							{
								isEraseReady = true;
								hand += string.Format("[2 erase] {0}\n", pair.Key * 10);
							}
							break;
						default:
							break;
					}

					if (isEraseReady)
					{
						isErase = true;
						foreach (int num in pair.Value)
						{
							search.Remove(num);
							erase_aiList.Remove(num);
						}
					}
				}

				// すでに削除する牌がある場合、バグ回避のため、外部for文の途中でsearchを操作できるのはここまで
				if (isErase)
				{
					// Restarts the scan because removals change which tiles are free.
					continue;
				}

				// -------------------------------------------
				bool isMatch = false;
				// Removes the first pair of free tiles that share a key, in shuffled order. The
				// key is recorded so a later free pair of it can go in one step.
				for (int j = 0; j < erase_aiList.Count; j++)
				{
					int tmp_pos = erase_aiList[j] - x_base;
					int num = masuCardTypes[tmp_pos / x_interval, tmp_pos % x_interval / z_interval, tmp_pos % z_interval];

					for (int k = 0; k < erase_aiList.Count; k++)
					{
						if (j == k)
						{
							continue;
						}

						int tmp_another_pos = erase_aiList[k] - x_base;
						int anotherNum = masuCardTypes[tmp_another_pos / x_interval, tmp_another_pos % x_interval / z_interval, tmp_another_pos % z_interval];
						int pattern = (num < Data.PAI_KISETSU) ? 10 : 100;
						int anotherPattern = (anotherNum < Data.PAI_KISETSU) ? 10 : 100;

						if ((num / pattern) == (anotherNum / anotherPattern))
						{
							isMatch = true;
							removeSearch.Add(num / pattern);

							hand += string.Format("{0}(X={1},Y={2}) = {3}(X={4},Y={5})\n",
								num, x_bias - tmp_pos % z_interval, y_bias - tmp_pos % x_interval / z_interval,
								anotherNum, x_bias - tmp_another_pos % z_interval, y_bias - tmp_another_pos % x_interval / z_interval
							);

							search.Remove(erase_aiList[j]);
							search.Remove(erase_aiList[k]);

							break;
						}
					}

					if (isMatch)
					{
						break;
					}
				}

				if (isMatch)
				{
					continue;
				}

				// No pair is available among the free tiles, so the trial fails and the number of
				// tiles left is kept for the logged average.
				Result.Add(search.Count);

				if (!isErrorHit)
				{
					isErrorHit = true;
				}

				break;
			}
		}
		// Percentage of solved trials, truncated; e.g. 37 of 100 gives 37.
		int solvingprob = (int)((float)solvingCount / solvingCountMax * 100);
		Debug.Log("[RESULT][" + _paiCount + "][X" + _xPaiCount + "][Y" + _yPaiCount + "][Z" + _zPaiCount + "] " + solvingprob + "% (Rest " + (Result.Count > 0 ? Result.Average() : 0) + ")");

		return levelDataString;
	}
}
