/*
 * Holds one flat set of tunable client values as public fields: spin and cash bonuses, popup
 * types, timings, autospin and fast-spin options, and navigation button settings. It has no logic.
 */
using Assets.Scripts.Web_Service.ServerObjects;

public class ClientABVariables
{
    public int delay_before_enter_name;
    public int fb_connect_cash_bonus;
    public int fb_connect_rank_point_bonus;
    public int fb_connect_spin_bonus;
    public int finish_island_reward_amount;
    public string finish_island_reward_type;
    public int invite_all_spins_amount_bonus;
    public int invite_spins_amount_bonus;
    public int max_spins;
    public int new_player_starting_spins;
    public int newbie_spin_amount;
    public int popup_out_of_cash_type;
    public int popup_out_of_spins_type;
    public int slot_treasure_open_free_spin_amount;
    public int spin_animation_duration_seconds;
    public int spin_tick_amount;
    public int spin_tick_duration_seconds;
    public int tutorial_island_hint_spins;
    public int completed_islands_navigation_disappear_spins;
    public bool auto_spin_enabled;
    /// <summary>
    /// The timing fields in this group come in different units by name: some end in _ms and others
    /// in _seconds, so check the suffix before combining any two of them.
    /// </summary>
    public bool autospin_auto_continue;
    public int autospin_ignition_time_ms;
    public int autospin_pre_ignition_time_ms;
    public bool autospin_show_tutorial_popup;
    public bool fast_spin_enabled;
    public int fastspin_min_amount;
    public int fastspin_min_spin_time_ms;
    public int autospin_min_island;
    /// <summary>
    /// There is one autospin flag per platform; none of them is derived from the others.
    /// </summary>
    public bool autospin_featureflag_ios;
    public bool autospin_featureflag_android;
    public bool autospin_featureflag_web;
    public int loading_popup_timeout_ms;
    public bool navigation_btn_enabled;
    public string navigation_btn_image_url;
    public string navigation_btn_action;
}
