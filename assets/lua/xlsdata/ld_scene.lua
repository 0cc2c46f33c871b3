-- ld_scene: a stage's track, one row per road piece and grade: grade 0 is the easy stretch, grade 1 the next one
-- (begin road start_road_id, home piece end_road_id). Every grade lists every piece of the scene, so that a road
-- held across a grade change (rocket take-off) is still found; pieces of the other grade there have range 0/0
-- and next "0" and are never picked. road_part_rangemin/max = inclusive share of a 1..9999 roll used when no
-- next road applies. The boss piece (boss_obstacle_id > 0, its set also in its obstacle list) brings the boss
-- after boss_obstacle_count of its picks; the home piece (home_obstacle_id > 0) leads to the end piece after
-- home_obstacle_count picks. "|"-lists: rocket_obstacle_id (flight sets), next_road_id, obstacle_part_id,
-- buliding_part_id (sic); "0" = empty. Scene 1 is the stages' track: its home count is more picks than any
-- stage's length takes, so the home comes once the length is run (Msg_StageFinish). Scene 3 is the same track
-- for the modes without a length (endless, boss challenge): the home after 3 picks. Scene 2 is the tutorial's:
-- straight pieces only (FightUIControll.Teach prompts by z), the teach set 190300 first, then the home.
LuaData_scene = CreateXlsTable(
    { "id", "grade", "start_road_id", "end_road_id", "road_part_id", "road_part_rangemin", "road_part_rangemax",
      "boss_obstacle_id", "home_obstacle_id", "boss_obstacle_count", "home_obstacle_count", "rocket_obstacle_id",
      "next_road_id", "obstacle_part_id", "buliding_part_id" },
    {
        { 1, 0, 1001, 0, 1001, 1, 5000, 0, 0, 0, 0, "190021", "1001|1002", "190101|190102|190000|190020", "10|11" },
        { 1, 0, 1001, 0, 1002, 5001, 9999, 0, 0, 0, 0, "0", "1001|1002", "190102|190103", "10|11" },
        { 1, 0, 1001, 0, 2001, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190103", "10|11" },
        { 1, 0, 1001, 0, 2002, 0, 0, 0, 0, 0, 0, "0", "0", "190102|190103", "11" },
        { 1, 0, 1001, 0, 2003, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190102", "10" },
        { 1, 0, 1001, 0, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 1, 1, 2001, 2009, 2001, 1, 9999, 190200, 190103, 2, 99, "190021", "2001|2002", "190101|190103|190200|190000|190020", "10|11" },
        { 1, 1, 2001, 2009, 2002, 0, 0, 0, 0, 0, 0, "0", "2003", "190102|190103", "11" },
        { 1, 1, 2001, 2009, 2003, 0, 0, 0, 0, 0, 0, "0", "2001|2002", "190101|190102", "10" },
        { 1, 1, 2001, 2009, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 1, 1, 2001, 2009, 1001, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190102", "10|11" },
        { 1, 1, 2001, 2009, 1002, 0, 0, 0, 0, 0, 0, "0", "0", "190102|190103", "10|11" },
        { 2, 0, 1001, 0, 1001, 1, 9999, 0, 0, 0, 0, "0", "1001", "190300", "10|11" },
        { 2, 0, 1001, 0, 2001, 0, 0, 0, 0, 0, 0, "0", "0", "190101", "10|11" },
        { 2, 0, 1001, 0, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 2, 1, 2001, 2009, 2001, 1, 9999, 0, 190103, 0, 3, "0", "2001", "190101|190103", "10|11" },
        { 2, 1, 2001, 2009, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 2, 1, 2001, 2009, 1001, 0, 0, 0, 0, 0, 0, "0", "0", "190101", "10|11" },
        { 3, 0, 1001, 0, 1001, 1, 5000, 0, 0, 0, 0, "190021", "1001|1002", "190101|190102|190000|190020", "10|11" },
        { 3, 0, 1001, 0, 1002, 5001, 9999, 0, 0, 0, 0, "0", "1001|1002", "190102|190103", "10|11" },
        { 3, 0, 1001, 0, 2001, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190103", "10|11" },
        { 3, 0, 1001, 0, 2002, 0, 0, 0, 0, 0, 0, "0", "0", "190102|190103", "11" },
        { 3, 0, 1001, 0, 2003, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190102", "10" },
        { 3, 0, 1001, 0, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 3, 1, 2001, 2009, 2001, 1, 9999, 190200, 190103, 2, 3, "190021", "2001|2002", "190101|190103|190200|190000|190020", "10|11" },
        { 3, 1, 2001, 2009, 2002, 0, 0, 0, 0, 0, 0, "0", "2003", "190102|190103", "11" },
        { 3, 1, 2001, 2009, 2003, 0, 0, 0, 0, 0, 0, "0", "2001|2002", "190101|190102", "10" },
        { 3, 1, 2001, 2009, 2009, 0, 0, 0, 0, 0, 0, "0", "0", "190104", "12" },
        { 3, 1, 2001, 2009, 1001, 0, 0, 0, 0, 0, 0, "0", "0", "190101|190102", "10|11" },
        { 3, 1, 2001, 2009, 1002, 0, 0, 0, 0, 0, 0, "0", "0", "190102|190103", "10|11" },
    })

RegisterLuaData("xlsdata/ld_scene", { LuaData_scene = LuaData_scene })
