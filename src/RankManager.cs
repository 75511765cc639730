/*
 * Scores cleared stages and aggregates saved results, using the story and init data of a
 * GlobalDataControl on the same object. setRankBase stores a reference time, point total and combo
 * for each stage. setClearParam rates a run against those references and writes the run into
 * saveData. The remaining methods read saveData.scene to total or rank the cleared stages. Stage
 * numbers are 1-based throughout, so stage n uses index n-1.
 */
using UnityEngine;

public class RankManager : MonoBehaviour {
	private GlobalDataControl data_control;
	private GlobalDataControl.STORY_DATA story;
	private GlobalDataControl.GAME_INIT gameInit;

	private void Awake(){
		data_control = GetComponent<GlobalDataControl>();

		// story and gameInit are read once here and used by every later call.
		story = data_control.story;
		gameInit = data_control.gameInit;
	}

	public void setRankBase(int stage, float time, int point, int combo){
		story.rankBase[stage-1] = new GlobalDataControl.STORY_BASE();
		story.rankBase[stage-1].time = time;
		story.rankBase[stage-1].point = point;
		story.rankBase[stage-1].combo = combo;
	}

	public bool setClearParam(int stage, float time, int point, int combo, int combomax) {
		GlobalDataControl.STORY_BASE baseParam = story.rankBase[stage-1];

		// Each part is a percentage capped at 100, and a base of 0 counts as full marks. Time has
		// no lower bound, so a run slower than the base gives a negative value. Example: base 60s
		// and time 45s give 25; 800 of 1000 points gives 80; combomax 30 of 40 gives 75; their
		// mean of 60 becomes rank_per 60.
		float time_per = 100;
		if(baseParam.time > 0){
			time_per = Mathf.Floor((1f-time/baseParam.time)*100f);
		}
		if(time_per > 100){
			time_per = 100;
		}
		float point_per = 100;
		if(baseParam.point > 0){
			point_per = Mathf.Ceil((float)point/baseParam.point*100f);
		}
		if(point_per > 100){
			point_per = 100;
		}
		float combo_per = 100;
		if(baseParam.combo > 0){
			combo_per = Mathf.Ceil((float)combomax/baseParam.combo*100);
		}
		if(combo_per > 100){
			combo_per = 100;
		}

		int rank_per = Mathf.CeilToInt((time_per+point_per+combo_per)/3);

		int rank = gameInit.rankAll;
		// rankRange is read in order and the first entry exceeded wins, so it must run from
		// highest to lowest; a score that beats none stays at the lowest rank.
		for(int j=0; j<gameInit.rankRange.Length; j++){
			if(rank_per > gameInit.rankRange[j]){
				rank = j+1;
				break;
			}
		}

		// Replaces whatever result was stored for this stage before.
		data_control.saveData.scene[stage-1] = new GlobalDataControl.SCENE();
		data_control.saveData.scene[stage-1].time = time;
		data_control.saveData.scene[stage-1].point = point;
		data_control.saveData.scene[stage-1].combo = combo;
		data_control.saveData.scene[stage-1].combomax = combomax;
		data_control.saveData.scene[stage-1].rank = rank;
		data_control.saveData.scene[stage-1].date = UnixTime.Now;
		data_control.saveData.scene[stage-1].clear = true;

		return true;

	}

	public string getRank(int stage){
		// Rank values are 1-based, so rankList[0] names rank 1.
		return gameInit.rankList[getRankToInt(stage)-1];
	}

	public int getRankToInt(int stage){
		return data_control.saveData.scene[stage-1].rank;
	}

	public int getTotalPoint(){
		int point_total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				point_total += scene.point;
			}
		}
		// bonuspoint is added even when no stage is cleared.
		point_total += data_control.saveData.bonuspoint;
		return point_total;
	}

	//総合連打数
	public int getTotalCombo(){
		int combo_total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				combo_total += scene.combo;
			}
		}
		return combo_total;
	}

	//最大連打数
	public int getTotalComboMax(){
		int combo_total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				if(combo_total < scene.combomax){
					combo_total = scene.combomax;
				}
			}
		}
		return combo_total;
	}

	//総合時間
	public float getTotalTime(){
		float time_total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				time_total += scene.time;
			}
		}
		return time_total;
	}

	//総合ランク
	public string getTotalRank(){
		return gameInit.rankList[getTotalRankToInt()-1];
	}

	//総合ランク数値
	public int getTotalRankToInt(){
		int rank_int = 0;
		int rank_sum = 0;
		int stage_check = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				stage_check++;
				if(scene.rank == 1){
					rank_sum++;
				}
			} 
		}
		// Grades by progress: 1 when every story stage is cleared and all have rank 1, 2 when all
		// are cleared otherwise, then 3 for six or more cleared, 4 for four or more, and 5 below
		// that.
		if(stage_check == data_control.gameInit.story_all){
			if(rank_sum == data_control.gameInit.story_all){
				rank_int = 1;
			}else{
				rank_int = 2;
			}
		}else if(stage_check >= 6){
			rank_int = 3;
		}else if(stage_check >= 4){
			rank_int = 4;
		}else{
			rank_int = 5;
		}
		return rank_int;
	}

	public int getCheckStage(){
		int total_stage = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			// Counts by rank rather than by the clear flag, so every scene with a rank set is
			// included.
			if(scene.rank > 0){
				total_stage++;
			} 
		}
		return total_stage;
	}

	public int getClearScenario(){
		int clear_scenario = 0;
		if(gameInit.story_all > 0){
			int stage_all = getCheckStage();
			// This is integer division: 25 ranked scenes with story_all 10 give 2.
			clear_scenario = Mathf.FloorToInt(stage_all/gameInit.story_all);
		}
		return clear_scenario;
	}
}
