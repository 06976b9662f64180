/*
 * Builds the default settings forms for communication lines, controllers and readers as
 * XmlDocument trees, and flattens them into keyword-to-default-value pairs. Each form starts as
 * one of the XML string templates held in the constants below. After parsing, the form is edited
 * for the device: empty select lists are filled, params are removed or given other defaults, and
 * grids are generated for the device's input, output, door and button counts. The controller
 * builder always runs the same chain of private Set helpers. Each helper finds its targets by
 * XPath on keyword and label attributes, so it only acts on templates that contain those nodes.
 * The JD methods call the XML builders and copy every param's keyword and defaultvalue into a
 * FentevoData.
 */
using System.Xml;

using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using Fentevo.Models;

//for comparision with tcp port used
using TcpClient = System.Net.Sockets.TcpClient;
using NetworkStream = System.Net.Sockets.NetworkStream;
using SkiaSharp;

namespace PelmeRia;

/// <summary>
/// Every member is const or static. The public templates are compile-time constants, so callers
/// that reference them get the text built in. Each builder parses a fresh XmlDocument per call, and
/// SetDocumentMaxOutputs edits the document it is given, so no state is shared between calls. All
/// templates use one vocabulary: param elements with type, keyword, label, level and defaultvalue
/// attributes, grouped in grid and tab elements. Select params list item children, whose text is
/// the stored value and whose label attribute is the display key.
/// </summary>
public class ParameterDefaults
{
    #region CommonParameters
    /// <summary>
    /// Holds the general communication grid shared by TCP/IP and serial lines. It opens with one
    /// grid and closes with one grid. The inner close/open pair sits inside XML comments, so the
    /// push-event, crypto-key and embedded-communication params belong to the same grid as the
    /// timeouts. The text must stay a single well-formed element, because
    /// GetDefaultCommunicationParametersXML parses it on its own with LoadXml. That method then
    /// overwrites the ComCommunicationTimeout default for both line types and the ComDelay default
    /// only for TCP/IP, so serial lines keep ComDelay at 2.
    /// </summary>
    public const string commCommonOptions = @"
			<grid label=""hw_general_settings"" description="""">
                <param type=""numeric"" keyword=""ComCommunicationTimeout"" label=""hw_communication_timeout"" defaultvalue=""100"" minimum=""50"" maximum=""20000"" level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""ComDelay"" label=""param_ComDelay"" defaultvalue=""2"" minimum=""0"" maximum=""20""  level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""EventsFetchDelay"" label=""hw_event_fetching_delay"" defaultvalue=""500"" minimum=""100"" maximum=""100000""  level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""MaximumPayloadSize"" label=""hw_maximum_payload_size"" defaultvalue=""0"" minimum=""0"" maximum=""256"" level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""PacketRetryCount"" label=""hw_packet_retry_count"" defaultvalue=""3"" minimum=""0"" maximum=""65535"" level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""PacketRetryDelay"" label=""hw_packet_retry_delay"" defaultvalue=""50"" minimum=""0"" maximum=""65535"" level=""advanced"" desc="""" />
				<param type=""select"" keyword=""Protocol"" label=""takit_protocol"" defaultvalue=""V9""  level=""advanced"" desc=""Protocol"">
					<item label=""V7"">V7</item>
					<item label=""V9"">V9</item>
                    <item label=""ZK Professional SDK"">ZKProSDK</item>
				</param>
				<param type=""select"" keyword=""SecureTransfer"" label=""hw_secure_transfer"" defaultvalue=""true""  level=""advanced"" desc=""Secure transfer - description"">
					<item label=""true"">true</item>
					<item label=""false"">false</item>
				</param>
				<param type=""input"" keyword=""EncryptCommunication"" label=""hw_encrypt_communication"" defaultvalue="""" level=""advanced"" maxchar=""20"" desc=""""/>
                <param type=""input"" keyword=""Port2"" label=""hw_TCP_port2_mobile"" defaultvalue=""1002"" level=""advanced"" desc="""" maxchar=""5"" />
            <!-- <param type=""input"" keyword=""ComOfflineAddress"" label=""hw_communication_offline_address"" defaultvalue=""0"" level=""advanced"" desc="""" maxchar=""3"" /> -->
			<!-- </grid> -->
            <!-- <grid label=""hw_push_events_mode"" description=""""> -->
                <param type=""checkbox"" keyword=""EnablePushEvents"" label=""hw_enablePushEvents"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""numeric"" keyword=""ComPushKeepAliveInterval"" label=""hw_hw_push_KA_interval"" defaultvalue=""20000"" minimum=""50"" maximum=""60000"" level=""advanced"" desc="""" />
				<param type=""select"" keyword=""LineUseCustomV9CommKey"" label=""hw_comm_crypto_key"" defaultvalue=""default""  level=""advanced"" desc=""V9 Custom communication key"">
                    <item label=""hw_def_crypto_key"">default</item>
					<item label=""hw_custom_crypto_key"">custom</item>
				</param>
                <param type=""checkbox"" keyword=""HasEmbeadedCommunication"" label=""hw_comm_line_for_controller_with_net_interface"" level=""advanced"" desc=""Does the device have built in communication ?"" defaultvalue=""false"" hidden=""true"" />
			</grid>
        ";
    #endregion

    public const string netSpiderParameters = @"	<communication type=""TcpIp"">
		
			
		<param type=""ipinput"" keyword=""Host"" label=""takit_communication_tcp_host"" defaultvalue=""0.0.0.0"" level=""basic"" desc=""IPAddress - description""/>
		<param type=""input"" keyword=""Port"" label=""takit_communication_tcp_port"" defaultvalue=""1001"" level=""basic"" maxchar=""5"" desc=""Port - description""/>
		
		
		<param keyword=""Place"" defaultvalue=""-1""/>
	   </communication>
       ";

    /// <summary>
    /// Template for a serial line with a single ComPort select. Its twelve items and its COM1
    /// default never reach callers of GetDefaultCommunicationParametersXML. That method deletes
    /// every item, rebuilds the list from the ports present on the machine at call time, and sets
    /// the default to the first port found, or to an empty string when there is none.
    /// </summary>
    public const string serialSpiderParameters = @"	<communication type=""Serial"">
		
		
		<param type=""select""  keyword=""ComPort"" label=""hw_com_port"" defaultvalue=""COM1"" level=""basic"" desc=""Comport - description"">
			<item label=""COM1"">COM1</item>
			<item label=""COM2"">COM2</item>
			<item label=""COM3"">COM3</item>
			<item label=""COM4"">COM4</item>
			<item label=""COM5"">COM5</item>
			<item label=""COM6"">COM6</item>
			<item label=""COM7"">COM7</item>
			<item label=""COM8"">COM8</item>
			<item label=""COM9"">COM9</item>
			<item label=""COM10"">COM10</item>
			<item label=""COM11"">COM11</item>
			<item label=""COM12"">COM12</item>
		</param>
	</communication>
    ";

    /// <summary>
    /// Serial-only grid for baud rate, parity and stop bits. It is parsed as its own document, and
    /// its markup is appended after the general grid inside the options tab, so TCP/IP lines never
    /// show it. Parity stores a number and the item label supplies the text: a stored 2 is the item
    /// labelled Even, and the default 0 is None. The baud default is 19200 and the stop bits
    /// default is 1.
    /// </summary>
    public const string serialSpiderOptions =
            @"        <grid label=""hw_serial_interface"" description="""">	
		    <param type=""select"" keyword=""SerialBaud"" label=""hw_baud_rate"" level=""advanced"" desc="""" defaultvalue=""19200"">
			    <item label=""1200"">1200</item>
			    <item label=""2400"">2400</item>
			    <item label=""4800"">4800</item>
			    <item label=""9600"">9600</item>
			    <item label=""19200"">19200</item>
			    <item label=""38400"">38400</item>
			    <item label=""57600"">57600</item>
			    <item label=""115200"">115200</item>
			    <item label=""230400"">230400</item>
		    </param>
		    <param type=""select"" keyword=""SerialParity"" label=""hw_parity"" level=""advanced"" desc="""" defaultvalue=""0"">
			    <item label=""None"">0</item>
			    <item label=""Odd"">1</item>
			    <item label=""Even"">2</item>
		    </param>
		    <param type=""select"" keyword=""SerialStop"" label=""hw_stop_bits"" level=""advanced"" desc="""" defaultvalue=""1"">
			    <item label=""1"">1</item>
			    <item label=""2"">2</item>
		    </param>
        </grid>
        ";
    #region ControllerParameters

    /// <summary>
    /// Holds the full controller template. GetDefaultControllerParametersXML uses it for any
    /// controller type without a dedicated case whose device descriptor has v7Legacy set.
    /// KeypadModel and DeviceType are selects with no items until SetScreenKeypads and
    /// SetDeviceTypes fill or remove them. The Doors tab is empty until the input, polarity and
    /// double-door helpers append their grids. It is the only controller template with KeypadModel,
    /// KeypadLevelOnReset, DeviceType, the Display grid and TimeMagnetTime. The helpers that edit
    /// those nodes therefore change only documents built from it. Its root type attribute is
    /// overwritten with the requested type at the end.
    /// </summary>
    public const string regisHParameters = @"
	<controller type=""RegisH"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
		<param type=""select"" keyword=""KeypadModel"" label=""hw_keypad_model"" defaultvalue=""1""  level=""basic"" desc="""">
		</param>
		<param type=""select"" keyword=""KeypadLevelOnReset"" label=""hw_keypad_level_on_reset"" defaultvalue=""0"" level=""basic"" desc="""">
			<item label=""0"">0</item>
			<item label=""1"">1</item>
			<item label=""2"">2</item>
			<item label=""3"">3</item>
			<item label=""4"">4</item>
			<item label=""5"">5</item>
		</param>
		<param type=""select"" keyword=""DeviceType"" label=""hw_controller_mode"" defaultvalue=""4""  level=""basic"" desc="""">
		</param>
        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" defaultvalue=""0"" level=""basic"" desc="""">
            <item label=""lunch_normal"">0</item>
            <item label=""hw_beep_on_enter"">1</item>
            <item label=""hw_card_holder"">2</item>

        </param>
				
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsDoorSwitchEvent"" label=""hw_door_switch_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsBlockReaderAfterAccess"" label=""hw_block_reader_after_access"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
                <param type=""select"" keyword=""AudioVolume"" label=""hw_audio_volume"" level=""advanced"" desc="""" defaultvalue=""50"">
                    <item label=""10"">10</item>
                    <item label=""20"">20</item>
                    <item label=""30"">30</item>
                    <item label=""40"">40</item>
                    <item label=""50"">50</item>
                    <item label=""60"">60</item>
                    <item label=""70"">70</item>
                    <item label=""80"">80</item>
                    <item label=""90"">90</item>
                    <item label=""100"">100</item>
                </param>
				<param type=""select"" keyword=""CardNumberLength"" label=""ac_card_number_length"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""hw_default"">0</item>
					<item label=""3B"">3</item>
					<item label=""4B"">4</item>
					<item label=""mm_unlimited"">255</item>
				</param>
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
                <param type=""select"" keyword=""IOResetMacro"" label=""hw_io_reset_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_counter_margin_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""time"" keyword=""CntValResetTime"" label=""hw_counter_value_reset_time"" level=""advanced"" desc="""" defaultvalue=""65535"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimePreAlarmFor"" label=""hw_pre_alarm_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeReaderUnblockTime"" label=""hw_reader_unblock_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			<!--<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />-->
				<param type=""numeric"" keyword=""TimeMagnetTime"" label=""hw_magnet_time_sec"" minimum=""5"" maximum=""10""  level=""advanced"" desc="""" defaultvalue=""10"" />
				<param type=""numeric"" keyword=""TimeKeyboardLevelTime"" label=""hw_keyboard_level_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""5"" />

				<param type=""numeric"" keyword=""TimeTrapEntering"" label=""hw_trap_entering_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""10"" />
				<param type=""numeric"" keyword=""TimeTrapInside"" label=""hw_trap_inside_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""15"" />

				<param type=""select"" keyword=""PulseTimeUnit"" label=""hw_pulse_time_unit"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""1 ms"">1</item>
					<item label=""100 ms"">0</item>
					<item label=""1 minute"">2</item>
				</param>				

			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
			<!--<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />-->
			<!--<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />-->
				<param type=""numeric"" keyword=""TimeEcoMode"" label=""hw_eco_mode_in_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""PathSoftAPB"" label=""hw_soft_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />

                <param type=""time"" keyword=""PathTimedAPBStart"" label=""hw_timed_apb_start"" level=""advanced"" desc="""" defaultvalue="""" />
                <param type=""time"" keyword=""PathTimedAPBEnd"" label=""hw_timed_apb_end"" level=""advanced"" desc="""" defaultvalue="""" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""255"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
                    <item label=""Czech"">3</item>
                    <item label=""Hungarian"">4</item>
                    <item label=""Suomen kieli"">5</item>
				</param>
			</grid>
			<grid keyword=""Display"" label=""hw_display"" description="""">
				<param type=""select"" keyword=""Dimmer"" label=""hw_brightness"" level=""advanced"" desc="""" defaultvalue=""9"">
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
				</param>
				<param type=""select"" keyword=""DimmerEco"" label=""hw_eco_mode_brightness"" level=""advanced"" desc="""" defaultvalue=""1"">
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
				</param>
                <param type=""checkbox"" keyword=""FlagsBorderOnButtons"" label=""hw_border_on_buttons"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""select"" keyword=""FTTextbox"" label=""hw_font_thickness_for_keypad_text_box"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""0"">0</item>
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
					<item label=""10"">10</item>
					<item label=""11"">11</item>
					<item label=""12"">12</item>
					<item label=""13"">13</item>
					<item label=""14"">14</item>
					<item label=""15"">15</item>
					<item label=""16"">16</item>
					<item label=""17"">17</item>
					<item label=""18"">18</item>
					<item label=""19"">19</item>
					<item label=""20"">20</item>
				</param>
				<param type=""select"" keyword=""FTButtons"" label=""hw_font_thickness_for_keypad_buttons"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""0"">0</item>
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
					<item label=""10"">10</item>
					<item label=""11"">11</item>
					<item label=""12"">12</item>
					<item label=""13"">13</item>
					<item label=""14"">14</item>
					<item label=""15"">15</item>
					<item label=""16"">16</item>
					<item label=""17"">17</item>
					<item label=""18"">18</item>
					<item label=""19"">19</item>
					<item label=""20"">20</item>
				</param>
                <param type=""numeric"" keyword=""MinTouchLen"" label=""hw_minimum_time_to_register_touch_button_ms"" minimum=""30"" maximum=""3000"" level=""advanced"" desc="""" defaultvalue=""50"" />
                <param type=""checkbox"" keyword=""FlagsTransparentDisplay"" label=""hw_transparent_display"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
			<grid label=""hw_protocol_cards"" description="""">	
                <param type=""numeric"" keyword=""RWCCValueSubtract"" label=""hw_value_for_subtraction"" minimum=""0"" maximum=""4294967295""  level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""numeric"" keyword=""RWCCMifareClassicAddress"" label=""hw_address_where_data_is_recorded"" minimum=""512"" maximum=""976""  level=""advanced"" desc="""" defaultvalue=""512"" />
			</grid>

			<grid label=""hw_operation_mode"" description="""">
			<!--<param type=""checkbox"" keyword=""OfflineMode"" label=""hw_offline_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />-->
				<param type=""checkbox"" keyword=""FlagsOfflineMasterMode"" label=""hw_offline_master_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSpiderMode"" label=""hw_spider_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""Flags3PProtectionMode"" label=""hw_read_card_number_from_card_memory"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsUseSerialNoIf3ProFails"" label=""hw_serial_ifno_3p"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsChange3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                <param type=""checkbox"" keyword=""FlagsTAKeyBeforeCard"" label=""hw_require_TA_key_before_card_is_read"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""EnableCommLostEvent"" label=""hw_write_event_when_communication_is_lost"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""EnableExecFunctionEvent"" label=""hw_write_event_function_is_executed"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsAutoFunctionEvent"" label=""hw_write_event_when_auto_function_is_executed"" level=""advanced"" desc="""" defaultvalue=""true"" />
                <param type=""select"" keyword=""CardReadingMode"" label=""hw_card_reading_mode"" level=""advanced"" desc="""" defaultvalue=""0"">
                    <item label=""hw_default"">0</item>
                    <item label=""1"">1</item>
                    <item label=""2"">2</item>
                </param>
<!--
				<param type=""select"" keyword=""ProtocolRdrCh"" label=""hw_protocol_rdr_ch"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""CA-CB bus"">0</item>
					<item label=""XA-XB bus"">1</item>
				</param>
-->
			</grid>

		</tab>
				
	</controller>
				
        ";
    /// <summary>
    /// Template loaded only for ControllerType.Regis_Touch. Its basic section adds ControllerHost
    /// and ControllerPort next to InUse and Address, and it has no keypad, device-type or display
    /// params. Its Times tab lists alarm and unblock durations in place of the trap and magnet
    /// times. Unlike the RegisH template, its exit-time grid keeps FlagsExitTime and TimeExitTime.
    /// The Advanced tab has clock calibration and a three-language select, with a visible
    /// EnableUnicode checkbox defaulting to false.
    /// </summary>
    public const string regisTouchParameters =
            @"	<controller type=""Regis_Touch"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />
		<param type=""ipinput"" keyword=""ControllerHost"" label=""hw_keypad_model"" defaultvalue=""192.168.110.103"" level=""basic"" desc=""IPAddress - description""/>
		<param type=""input"" keyword=""ControllerPort"" label=""takit_communication_comport"" defaultvalue=""1001"" level=""basic"" maxchar=""20"" desc=""Port - description""/>
		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				<param type=""select"" keyword=""CardNumberLength"" label=""ac_card_number_length"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""hw_default"">0</item>
					<item label=""3B"">3</item>
					<item label=""4B"">4</item>
					<item label=""mm_unlimited"">255</item>
				</param>
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_people_count_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""255"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
				</param>
				<param type=""checkbox"" keyword=""EnableUnicode"" label=""hw_enable_unicode_texts"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
				
				
	</controller>
";
    /// <summary>
    /// Template loaded only for ControllerType.Rex. Its EnableUnicode param is hidden and defaults
    /// to true here. SetOptions then rewrites that default to false for Rex, so the flattened data
    /// reports false. That lookup depends on the Advanced tab keyword and the Controller language
    /// grid keyword staying exactly as written in this text.
    /// </summary>
    public const string rexParameters =
            @"	<controller type=""Rex"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				<param type=""select"" keyword=""CardNumberLength"" label=""ac_card_number_length"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""hw_default"">0</item>
					<item label=""3B"">3</item>
					<item label=""4B"">4</item>
					<item label=""mm_unlimited"">255</item>
				</param>
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_people_count_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">			
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""255"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
				</param>
				<param type=""checkbox"" keyword=""EnableUnicode"" label=""hw_enable_unicode_texts"" level=""advanced"" desc="""" defaultvalue=""true"" hidden=""true"" />
			</grid>
		</tab>
	</controller>";
    /// <summary>
    /// Template for controller types without a dedicated case whose descriptor does not set
    /// v7Legacy. It has no Advanced tab, no KeypadModel, no DeviceType, no Display grid and no
    /// TimeMagnetTime. SetScreenKeypads and SetDeviceTypes therefore return at once on documents
    /// built from it. Compared with the Rex template, it adds CntValResetTime to the options and
    /// the trap-entering and trap-inside times to the durations.
    /// </summary>
    public const string populus4Parameters =
            @"<controller type=""Populus4"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				<param type=""select"" keyword=""CardNumberLength"" label=""ac_card_number_length"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""hw_default"">0</item>
					<item label=""3B"">3</item>
					<item label=""4B"">4</item>
					<item label=""mm_unlimited"">255</item>
				</param>
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_counter_margin_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""time"" keyword=""CntValResetTime"" label=""hw_counter_value_reset_time"" level=""advanced"" desc="""" defaultvalue=""65535"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue=""0"" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">		
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeTrapEntering"" label=""hw_trap_entering_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""10"" />
				<param type=""numeric"" keyword=""TimeTrapInside"" label=""hw_trap_inside_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""15"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
				
				
	</controller>";
    public const string standaloneReaderParameters =
            @"<controller type=""StandaloneReader"">
		
		    <!--BASIC-->
		
		    <param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""false""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			    <item label=""takit_yes"">true</item>
			    <item label=""takit_no"">false</item>
		    </param>
		
		    <param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		    <!--ADVANCED-->
            <param keyword=""Place"" defaultvalue=""-1""/>
		    <tab keyword=""Options"" label=""hw_options"">
			    <grid label=""hw_general_settings"" description="""">
				    <param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
			    </grid>
		    </tab>
				
	    </controller>";
    /// <summary>
    /// Template loaded only for ControllerType.Lockart, with just InUse and Address and no tabs.
    /// With no Options or Doors tab, the key-type, input and door helpers all return through their
    /// null checks. Every other helper also finds nothing to change. The result holds these two
    /// params plus the maxreaders root attribute.
    /// </summary>
    public const string lockartParameters =
            @"
	<controller type=""Lockart"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
		
	</controller>
				
        ";
    /// <summary>
    /// Template loaded only for ControllerType.ZK_TF1700_BW. It has InUse, Address and three
    /// numeric thresholds from 10 to 50 inside an Options tab, with no Place param.
    /// GetDefaultControllerParametersXML skips SetKeyTypes for this type, so the button grid is not
    /// added to that tab. SetTimes leaves it untouched, and with no Doors tab no door grids are
    /// generated.
    /// </summary>
    public const string ZK_ProSDK_CtrlParameters =
            @"
	<controller type=""ZK_TF1700_BW"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />

        <!--ADVANCED-->
        <tab keyword=""Options"" label=""hw_options"">
            <grid label=""hw_general_settings"" description="""">
                <param type=""numeric"" keyword=""1_N_threshold"" label=""hw_1_N_threshold"" defaultvalue=""45"" minimum=""10"" maximum=""50""  level=""advanced"" desc=""1:N comparison threshold"" />
                <param type=""numeric"" keyword=""RegistrationTreshold"" label=""hw_registration_threshold"" defaultvalue=""45"" minimum=""10"" maximum=""50""  level=""advanced"" desc=""Registration threshold"" />
                <param type=""numeric"" keyword=""1_1_threshold"" label=""hw_1_1_threshold"" defaultvalue=""25"" minimum=""10"" maximum=""50""  level=""advanced"" desc=""1:1 comparison threshold"" />
            </grid>
        </tab>
						
	</controller>
				
        ";
    /// <summary>
    /// Smallest controller template: only Address, with no InUse select, no Place param and no
    /// tabs. Every helper finds nothing to change, so the flattened defaults for
    /// ControllerType.ThirdPartyVirtual are just Address with value 1.
    /// </summary>
    public const string ThirdPartyVirtual_CtrlParameters =
            @"<controller type=""ThirdPartyVirtual"">
            <param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
        </controller>";

    /// <summary>
    /// Template returned by GetDefaultControllerParametersXML whenever basic is true, whatever the
    /// controller type. None of the Set helpers run on it and no maxreaders attribute is written.
    /// Its root type attribute, PopulusX in this text, is still replaced with the requested type's
    /// declared name. The result keeps InUse, Address, Place and a FlagsCTRBuzzer checkbox
    /// defaulting to true.
    /// </summary>
    public const string basicHotelParameters =
            @"
	<controller type=""PopulusX"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
				
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
        <param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
	</controller>
				
        ";

    #endregion

    #region ReaderParameters

    private const string readerCommonBasicParameters =
            @"
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param>";

    private const string readerCommonAdvancedParameters =
            @"
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab>";

    private const string readerProtocolAdvancedParameters =
            @"
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                        <param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
                        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                            <item label=""lunch_normal"">0</item>
					        <item label=""hw_card_holder"">2</item>
                            <item label=""hw_led_output"">14</item>
                        </param>
                        <param type=""numeric"" keyword=""ScanSpeed13M"" label=""hw_rdr_scan_speed"" minimum=""10"" maximum=""200""  level=""advanced"" desc="""" defaultvalue=""200"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab>";


    /// <summary>
    /// Reader template used for every ReaderType without a dedicated case. Direction stores 3, 1 or
    /// 2 under the pass, entry and exit labels and defaults to 3. The Options tab and its Blocking
    /// and Enabling grid must keep those keywords. setDoorControl appends a grid to the first
    /// Options tab, and setBlockingAndEnabling appends params into that grid, which it finds by its
    /// keyword attribute.
    /// </summary>
    public const string wiegandParameters =
            @"<reader type=""wiegand"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param>
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";


    /// <summary>
    /// Wiegand template for the Datacs, Wifi, Wiegand_60bit and Wieg42 reader types. It differs
    /// from the plain Wiegand template only by two basic numerics, Tag and Parameter, each ranging
    /// 0 to 99 with default 0. Their labels call them the number of bits and the shift to the
    /// right.
    /// </summary>
    public const string wiegand_customParameters =
            @"<reader type=""wiegand_custom"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""numeric"" keyword=""Tag"" label=""hw_parameter_0_number_of_bits"" minimum=""0"" maximum=""99""  level=""basic"" desc="""" defaultvalue=""0"" />
                        <param type=""numeric"" keyword=""Parameter"" label=""hw_parameter_1_shift_to_right"" minimum=""0"" maximum=""99""  level=""basic"" desc="""" defaultvalue=""0"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";


    /// <summary>
    /// Template for the ProtocolReader, NfcBle and KeypadBle reader types. Here Tag is a reader
    /// address from 0 to 255. The general grid adds TimeEnergyFor, a DeviceSubtype select storing
    /// 0, 2 or 14 with default 0, and ScanSpeed13M from 10 to 200 with default 200. These readers
    /// also receive the colour-picker grid in this Options tab.
    /// </summary>
    public const string protocolReaderParameters =
            @"<reader type=""Protocol"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""numeric"" keyword=""Tag"" label=""hw_reader_address"" minimum=""0"" maximum=""255""  level=""basic"" desc="""" defaultvalue=""0"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                        <param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
                        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                            <item label=""lunch_normal"">0</item>
					        <item label=""hw_card_holder"">2</item>
                            <item label=""hw_led_output"">14</item>
                        </param>
                        <param type=""numeric"" keyword=""ScanSpeed13M"" label=""hw_rdr_scan_speed"" minimum=""10"" maximum=""200""  level=""advanced"" desc="""" defaultvalue=""200"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

    /// <summary>
    /// Template for the RexFReader, ControllerAsReader and RemoteApExit reader types. CommLineId is
    /// a select with no items and an empty default, and nothing in this class adds items to it.
    /// CommAddress is numeric with range 1 to 255 and default 0. The root type attribute is
    /// RexF_reader for all three reader types.
    /// </summary>
    public const string rexFReaderParameters =
            @"<reader type=""RexF_reader"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""select"" keyword=""CommLineId"" label=""hw_communication_line"" defaultvalue=""""  level=""basic"" desc=""Communicaion line to which this RexF reader is connected to""></param><param type=""numeric"" keyword=""CommAddress"" label=""hw_device_address"" minimum=""1"" maximum=""255""  level=""basic"" desc="""" defaultvalue=""0"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

    /// <summary>
    /// Template used only for ControllerAsReader2. Its basic section adds two selects with numeric
    /// stored values. CommControllerType lists ten device codes and defaults to 18. CommDeviceType
    /// offers 3 or 9 and defaults to 9. The rest matches the protocol reader template, including
    /// TimeEnergyFor, DeviceSubtype and ScanSpeed13M, and the colour pickers are added to its
    /// Options tab.
    /// </summary>
    public const string controllerAsReaderParameters =
            @"<reader type=""ControllerAsReader"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""select"" keyword=""CommControllerType"" label=""hw_device_type"" defaultvalue=""18"" level=""basic"" desc=""""><item label=""GumbiG"">49</item><item label=""GumbiN"">50</item><item label=""PopulusF"">48</item><item label=""RegisF"">37</item><item label=""RegisH"">17</item><item label=""RegisR"">32</item><item label=""RegisS"">38</item><item label=""RegisT"">28</item><item label=""RexF"">22</item><item label=""RexV9"">18</item></param><param type=""select"" keyword=""CommDeviceType"" label=""hw_controller_mode"" defaultvalue=""9"" level=""basic"" desc=""""><item label=""WiegandReader"">3</item><item label=""ProtocolReader"">9</item></param><param type=""select"" keyword=""CommLineId"" label=""hw_communication_line"" defaultvalue=""""  level=""basic"" desc=""Communicaion line to which this RexF reader is connected to""></param><param type=""numeric"" keyword=""CommAddress"" label=""hw_device_address"" minimum=""1"" maximum=""255""  level=""basic"" desc="""" defaultvalue=""0"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""FingerPlusUserPlusPIN"" label=""param_FingerPlusUserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""DoorNotOpenedEvent"" label=""hw_door_not_opened_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                        <param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
                        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                            <item label=""lunch_normal"">0</item>
					        <item label=""hw_card_holder"">2</item>
                            <item label=""hw_led_output"">14</item>
                        </param>
                        <param type=""numeric"" keyword=""ScanSpeed13M"" label=""hw_rdr_scan_speed"" minimum=""10"" maximum=""200""  level=""advanced"" desc="""" defaultvalue=""200"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

    /// <summary>
    /// Reader template with no params and no Options tab. For that reason
    /// GetDefaultReaderParametersXML adds neither door nor blocking grids for Finger_Zk_9, and the
    /// flattened defaults for that type are empty.
    /// </summary>
    public const string ZK_Finger_9_Parameters =
        @"<reader type=""Finger_Zk_9""></reader>";

    /// <summary>
    /// Template for ANPR readers. The basic section has the camera address, a one-item type select
    /// storing 1, and username and password fields with empty defaults. The password uses the
    /// password param type, which no other template uses. Its general grid keeps only three of the
    /// card-reader checkboxes. The Blocking and Enabling grid is complete, so the door and
    /// unblock-source helpers still apply to it.
    /// </summary>
    public const string anprReaderParameters =
            @"<reader type=""ANPR"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""ipinput"" keyword=""AnprIP"" label=""takit_communication_tcp_host"" defaultvalue=""0.0.0.0"" level=""basic"" desc=""ANPR camera IPAddress""/><param type=""select"" keyword=""AnprType"" label=""hw_anpr_type"" defaultvalue=""1"" level=""basic"" desc=""""><item label=""Axis"">1</item></param><param type=""input"" keyword=""AnprUsername"" label=""hw_anpr_username"" defaultvalue="""" level=""basic"" desc=""ANPR camera username""/><param type=""password"" keyword=""AnprPassword"" label=""hw_anpr_password"" defaultvalue="""" level=""basic"" desc=""ANPR camera password""/>
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>			
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";
    #endregion
    #region Method_Parameters
    /// <summary>
    /// An instance has no fields to set up, since every member is const or static.
    /// </summary>
    public ParameterDefaults()
    {

    }

    /// <summary>
    /// Builds the settings form for one communication line. The line template becomes the returned
    /// document. The shared general grid, plus the serial grid for serial lines, is parsed into
    /// separate documents, patched, and copied into a new tab under the communication root.
    /// CommType.Modem throws. Any other type except TcpIp, including values without a case, is
    /// built as a serial line. Serial forms depend on the ports present at call time, so two calls
    /// can return different ComPort lists and defaults.
    /// </summary>
    public static XmlDocument GetDefaultCommunicationParametersXML(CommType type)
    {
        XmlDocument document = new XmlDocument();
        // The shared grid is parsed into its own document so its defaults can be patched before it
        // is copied into the returned document as markup.
        XmlDocument headerParams = new XmlDocument();
        // Stays null on the TCP/IP path; the merge step below uses that to decide whether a serial
        // grid follows the general grid.
        XmlDocument optionParams = null;
        switch (type)
        {
            case CommType.TcpIp:
                {
                    document.LoadXml(netSpiderParameters);
                    headerParams.LoadXml(commCommonOptions);

                    // TCP/IP keeps the shared ranges, 50 to 20000 for the timeout and 0 to 20 for
                    // the delay. Only the defaults change: the timeout becomes 2000 instead of
                    // 100, and ComDelay becomes 0 instead of 2.
                    XmlNode node = headerParams.SelectSingleNode("//grid//param[@keyword='ComCommunicationTimeout']");
                    node.Attributes["defaultvalue"].Value = "2000";
                    node = headerParams.SelectSingleNode("//grid//param[@keyword='ComDelay']");
                    node.Attributes["defaultvalue"].Value = "0";
                    break;
                }
            case CommType.Modem:
                {
                    // Modem lines fail before any document is returned, so callers passing
                    // CommType.Modem must handle this exception.
                    throw new Exception("Unsupported communication type");
                }
            case CommType.Serial:
            // Serial shares its block with default, so any CommType value not matched above is
            // built as a serial line.
            default:
                {
                    document.LoadXml(serialSpiderParameters);
                    headerParams.LoadXml(commCommonOptions);

                    // The timeout lookup here is narrowed to the hw_general_settings grid. Serial
                    // raises both the lower bound and the default of the timeout to 200, against
                    // 50 and 100 in the shared grid. The maximum stays 20000.
                    XmlNode node2 = headerParams.SelectSingleNode("//grid[@label='hw_general_settings']//param[@keyword='ComCommunicationTimeout']");
                    node2.Attributes["minimum"].Value = "200";
                    node2.Attributes["defaultvalue"].Value = "200";

                    // The list is read from the local machine on every call. If it is empty,
                    // comPort stays an empty string, which becomes the ComPort default below.
                    string[] newList = SerialPort.GetPortNames();
                    var comPort = "";
                    if (newList != null && newList.Length > 0)
                    {
                        // The first name returned becomes the default: a machine reporting COM3
                        // and COM7 in that order gets COM3.
                        comPort = newList[0];
                    }

                    // Only the basic-level ComPort param is targeted; the serial template contains
                    // exactly one, and its items are the ones cleared below.
                    node2 = document.SelectSingleNode("//param[@keyword='ComPort'][@level='basic']");
                    node2.Attributes["defaultvalue"].Value = string.IsNullOrEmpty(comPort) ? "" : comPort;
                    //replace kay entries
                    foreach (XmlNode remove in node2.SelectNodes("//item"))
                    {
                        // The XPath starts with //, so it selects every item in the whole
                        // document, not only ComPort's. The serial template has items only under
                        // ComPort, so the result is the same. Clearing them first keeps the twelve
                        // fixed template ports from appearing beside the real ones.
                        node2.RemoveChild(remove);
                    }
                    foreach (string port in newList)
                    {
                        // Each detected port becomes one item whose label and stored text are both
                        // the port name, in the order GetPortNames returned them. With no ports
                        // the select keeps no items at all.
                        XmlAttribute nova = document.CreateAttribute("label");
                        nova.Value = port;
                        XmlElement elem = document.CreateElement("item");
                        elem.Attributes.Append(nova);
                        elem.InnerText = port;
                        node2.AppendChild(elem);
                    }

                    // The serial grid is parsed alone so its markup can be concatenated after the
                    // general grid when the tab is filled.
                    optionParams = new XmlDocument();
                    optionParams.LoadXml(serialSpiderOptions);
                    break;
                }
        }

        // Every line template's root element is communication, so this always finds the root the
        // tab is attached to.
        XmlNode comm = document.SelectSingleNode("//communication");

        XmlElement element = document.CreateElement("tab");
        // A node can only be appended to the document that created it, so the grids are carried
        // over as text. Assigning InnerXml parses that text as children of the new tab inside the
        // returned document.
        element.InnerXml = headerParams.InnerXml;
        if (optionParams != null)
        {
            // Appending to InnerXml re-parses the existing general grid together with the serial
            // grid, leaving them as two sibling grids with the general one first.
            element.InnerXml += optionParams.InnerXml;
        }

        // The tab gets a label but no keyword attribute. The tab-keyword lookups used for
        // controllers and readers elsewhere in this class would not match it.
        XmlAttribute attribute = document.CreateAttribute("label");
        attribute.Value = "hw_options";
        element.Attributes.Append(attribute);

        // Appended as the last child of communication, after the line's basic params such as Host
        // and Port or ComPort.
        comm.AppendChild(element);
        return document;
    }

    /// <summary>
    /// Builds the settings form for a controller type. With basic set, it returns the small
    /// template for any type and only renames its root type. Otherwise it picks a template by type
    /// and runs the helpers in a fixed order: keypads, device types, options, times, key types,
    /// then three Doors-tab grids sized by the device descriptor. Those three grids land in that
    /// order at the end of the Doors tab: inputs, sensor and switch polarity, then output polarity
    /// with double-door direction. Last, the root type attribute is set to the type's declared
    /// name.
    /// </summary>
    public static XmlDocument GetDefaultControllerParametersXML(ControllerType type, bool basic)
    {
        XmlDocument document = new XmlDocument();
        if (basic)
        {
            document.LoadXml(basicHotelParameters);
        }
        else
        {
            // The descriptor supplies the input, output and reader counts used after the switch.
            // For types without a dedicated case, it also supplies the v7Legacy flag that chooses
            // the template. It is fetched before the switch so both uses read the same descriptor.
            DeviceDescriptor dev = FentevoDevices.GetByControllerType(type);
            switch (type)
            {
                case ControllerType.Lockart:
                    {
                        document.LoadXml(lockartParameters);
                        break;
                    }
                case ControllerType.Regis_Touch:
                    {
                        document.LoadXml(regisTouchParameters);
                        break;
                    }
                case ControllerType.Rex:
                    {
                        document.LoadXml(rexParameters);
                        break;
                    }
                case ControllerType.ThirdPartyVirtual:
                    {
                        document.LoadXml(ThirdPartyVirtual_CtrlParameters);
                        break;
                    }
                case ControllerType.ZK_TF1700_BW:
                    {
                        document.LoadXml(ZK_ProSDK_CtrlParameters);
                        break;
                    }
                default:
                    {
                        // v7Legacy types without their own case get the RegisH template, with
                        // keypad, device-type and display params for the helpers to shape. All
                        // other such types get the smaller Populus4 template. Either way, the root
                        // type attribute is replaced at the end.
                        if (dev.v7Legacy)
                            document.LoadXml(regisHParameters);
                        else
                            document.LoadXml(populus4Parameters);
                        break;
                    }
            }
            // Each helper locates its targets by XPath on keyword and label attribute values.
            // Renaming a keyword, a grid label or a tab keyword in a template changes which
            // helpers act on it, without any compile-time error.
            SetScreenKeypads(document, type);
            SetDeviceTypes(document, type);
            SetOptions(document, type);
            SetTimes(document, type);
            // This one type is kept out of the fifteen generated button selects, even though its
            // template has the Options tab SetKeyTypes would otherwise add them to.
            if (type != ControllerType.ZK_TF1700_BW)
                SetKeyTypes(ref document);
            // Inputs are numbered from 0 and counted by maxInputs. Both polarity grids below are
            // numbered from 1 and counted by maxOutputs. All three are added only when the chosen
            // template has a Doors tab.
            SetInputEnabled(ref document, dev.maxInputs);
            SetSensorAndSwitchPolarity(ref document, dev.maxOutputs);
            SetPolarityAndDoubleDoorDirection(ref document, dev.maxOutputs);
            // maxreaders is written as an attribute of the root element, not as a param, so
            // GetDefaultControllerParametersJD does not include it in the flattened data.
            document.DocumentElement.SetAttribute("maxreaders", dev.maxReaders.ToString());
        }
        XmlNode rootNode = document.DocumentElement;
        // Every controller template's root carries a type attribute, so this always overwrites
        // one. A type that loaded the Populus4 or RegisH template, for example, ends up with its
        // own declared name instead of the template's. On the basic path this is the only edit
        // made to the template.
        rootNode.Attributes["type"].Value = type.DeclaredName();

        return document;
    }

    /// <summary>
    /// Returns the default value of every param in the full, non-basic form for a type, keyed by
    /// keyword. It reads the finished document, so all helper changes show up. Removed params are
    /// absent, generated input, door and button params are present, and patched defaults carry
    /// their new values, such as DimmerEco 3 or TimeLastCard 2. Any exception a helper throws for
    /// the type propagates out of this method.
    /// </summary>
    public static FentevoData GetDefaultControllerParametersJD(ControllerType tip)
    {
        FentevoData data = new FentevoData();
        XmlDocument document = GetDefaultControllerParametersXML(tip, false);

        // GetElementsByTagName walks the whole document in document order, so params at any depth
        // in tabs and grids are included, and text inside XML comments is not. Each param needs
        // both a keyword and a defaultvalue attribute, because GetNamedItem returns null for a
        // missing one and reading Value would then throw. Every template param and every param
        // generated in this class has both.
        XmlNodeList list = document.GetElementsByTagName("param");
        foreach (XmlNode node in list)
        {
            // Values are copied as the attribute strings with no parsing: checkbox defaults stay
            // the text true or false, and numeric defaults stay decimal text.
            data.Add(node.Attributes.GetNamedItem("keyword").Value,
                      node.Attributes.GetNamedItem("defaultvalue").Value);
        }
        return data;
    }


    /// <summary>
    /// Fills or prunes the keypad-related params by controller type, starting from the empty
    /// KeypadModel select that only the RegisH template has. GumbiG and GumbiN get five screen
    /// models. RegisF, RegisS and RegisU get only the vertical one. RegisV9, RegisH, RegisVS200 and
    /// RegisT get horizontal and vertical. The RexV9, RexF, RegisR and RexP group loses the keypad
    /// params and five display fine-tuning params but keeps both brightness selects. Every other
    /// type loses the keypad params and the whole Display grid.
    /// </summary>
    private static void SetScreenKeypads(XmlDocument document, ControllerType type)
    {
        var node = document.SelectSingleNode("//controller//param[@keyword='KeypadModel']");
        // Templates without KeypadModel get no keypad changes at all, including the eco-brightness
        // adjustment at the end. The removals further down expect the other RegisH-only params to
        // be present.
        if (node == null) return;
        switch (type)
        {
            case ControllerType.GumbiG:
            case ControllerType.GumbiN:
                {
                    // AddOption<T> stores each enum member's integer value as the item text, not
                    // its name. The items appear in call order, and the select's template default
                    // of 1 is not changed here.
                    AddOption(node, "hw_time_attendance", ScreenKeypadModels_Gumbi.TimeAttendance);
                    AddOption(node, "hw_numeric_1", ScreenKeypadModels_Gumbi.Numeric1);
                    AddOption(node, "hw_numeric_2", ScreenKeypadModels_Gumbi.Numeric2);
                    AddOption(node, "hw_status", ScreenKeypadModels_Gumbi.Status);
                    AddOption(node, "hw_card_holder", ScreenKeypadModels_Gumbi.CardHolder);
                    break;
                }
            case ControllerType.RegisF:
            case ControllerType.RegisS:
            case ControllerType.RegisU:
                {
                    AddOption(node, "mm_vertical", ScreenKeypadModels_Default.Vertical);
                    break;
                }
            case ControllerType.RegisV9:
            case ControllerType.RegisH:
            case ControllerType.RegisVS200:
            case ControllerType.RegisT:
                {
                    AddOption(node, "mm_horizontal", ScreenKeypadModels_Default.Horizontal);
                    AddOption(node, "mm_vertical", ScreenKeypadModels_Default.Vertical);
                    break;
                }
            case ControllerType.RexV9:
            case ControllerType.RexF:
            case ControllerType.RegisR:
            case ControllerType.RexP:
                {
                    //remove some basic Parameters
                    node.ParentNode.RemoveChild(node);
                    // node is reused for each lookup and removal. Every SelectSingleNode in this
                    // branch expects its param to exist, which holds for the RegisH template, the
                    // only one that reaches this point.
                    node = document.SelectSingleNode("//controller//param[@keyword='KeypadLevelOnReset']");
                    node.ParentNode.RemoveChild(node);

                    // These five params are removed individually so that the Display grid itself
                    // stays, along with its Dimmer and DimmerEco brightness selects.
                    node = document.SelectSingleNode("//controller//param[@keyword='FlagsBorderOnButtons']");
                    node.ParentNode.RemoveChild(node);
                    node = document.SelectSingleNode("//controller//param[@keyword='FTTextbox']");
                    node.ParentNode.RemoveChild(node);
                    node = document.SelectSingleNode("//controller//param[@keyword='FTButtons']");
                    node.ParentNode.RemoveChild(node);
                    node = document.SelectSingleNode("//controller//param[@keyword='MinTouchLen']");
                    node.ParentNode.RemoveChild(node);
                    node = document.SelectSingleNode("//controller//param[@keyword='FlagsTransparentDisplay']");
                    node.ParentNode.RemoveChild(node);

                    break;
                }
            default:
                {
                    // Types not listed above lose both keypad params, and the next lookup removes
                    // the whole Display grid, both brightness selects included.
                    node.ParentNode.RemoveChild(node);
                    node = document.SelectSingleNode("//controller//param[@keyword='KeypadLevelOnReset']");
                    node.ParentNode.RemoveChild(node);

                    // The grid is found by its keyword attribute under the Advanced tab's keyword.
                    // Removing it takes every display param with it, so nothing display-related
                    // remains for these types.
                    node = document.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Display']");
                    node.ParentNode.RemoveChild(node);
                    break;
                }
        }
        //change default Dimmer eco value
        if (FentevoDevices.IsScreenController(type))
        {
            // DimmerEco is looked up inside the Display grid, so this step relies on that grid
            // still being present after the switch. For screen controllers the eco brightness
            // default becomes 3 instead of the template's 1.
            node = document.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Display']//param[@keyword='DimmerEco']");
            node.Attributes["defaultvalue"].Value = "3";
        }
    }

    /// <summary>
    /// Fills the empty DeviceType select of the RegisH template with the modes a type supports, or
    /// removes it. Populus4 and CID35_BM lose both DeviceType and DeviceSubtype. GumbiG and GumbiN
    /// get ten modes. Every other type gets seven, the last being DVP96Logger. Each item stores the
    /// ControllerDeviceType member's integer value as its text.
    /// </summary>
    private static void SetDeviceTypes(XmlDocument document, ControllerType type)
    {
        var node = document.SelectSingleNode("//controller//param[@keyword='DeviceType']");
        // Only the RegisH template has DeviceType, so documents from every other template leave
        // through this check unchanged.
        if (node == null) return;
        switch (type)
        {
            case ControllerType.Populus4:
            case ControllerType.CID35_BM:
                {
                    node.ParentNode.RemoveChild(node);
                    //"DeviceSubtype"
                    node = document.SelectSingleNode("//controller//param[@keyword='DeviceSubtype']");
                    // DeviceSubtype appears together with DeviceType in the RegisH template, so
                    // once DeviceType is found this lookup is expected to succeed as well.
                    node.ParentNode.RemoveChild(node);
                    break;
                }
            case ControllerType.GumbiG:
            case ControllerType.GumbiN:
                {
                    // The first six Gumbi modes are the same as in the default list. The last four
                    // replace the default list's DVP96Logger entry.
                    AddOption(node, "hw_wiegand_single_key", ControllerDeviceType.WiegandSingleKeyOnly);
                    AddOption(node, "hw_wiegand_key_code_after_enter", ControllerDeviceType.WiegandKeyCodesAfterEnter);
                    AddOption(node, "Wiegand - 72-bit", ControllerDeviceType.Wieg72);
                    AddOption(node, "hw_online_controller", ControllerDeviceType.Online);
                    AddOption(node, "hw_electronic_purse", ControllerDeviceType.Purse);
                    AddOption(node, "hw_electronic_purse_set_value", ControllerDeviceType.PurseValue);
                    AddOption(node, "hw_switch", ControllerDeviceType.WiegandUni3);
                    AddOption(node, "hw_thermostat", ControllerDeviceType.Wieg_uni4);
                    AddOption(node, "hw_info", ControllerDeviceType.Wieg_uni5);
                    AddOption(node, "hw_alarm", ControllerDeviceType.Wieg_uni6);

                    break;
                }
            default:
                {
                    //wiedand datacs defaults
                    AddOption(node, "hw_wiegand_single_key", ControllerDeviceType.WiegandSingleKeyOnly);
                    AddOption(node, "hw_wiegand_key_code_after_enter", ControllerDeviceType.WiegandKeyCodesAfterEnter);
                    AddOption(node, "Wiegand - 72-bit", ControllerDeviceType.Wieg72);
                    AddOption(node, "hw_online_controller", ControllerDeviceType.Online);
                    AddOption(node, "hw_electronic_purse", ControllerDeviceType.Purse);
                    AddOption(node, "hw_electronic_purse_set_value", ControllerDeviceType.PurseValue);
                    // The default list ends with this seventh mode; it has none of the four
                    // Gumbi-only modes.
                    AddOption(node, "hw_trapnode_2", ControllerDeviceType.DVP96Logger);
                    break;
                }
        }
    }

    /// <summary>
    /// Applies per-type changes to option defaults and adds type-specific params; types not listed
    /// are left unchanged. Rex gets EnableUnicode defaulting to false. RexV9, RexF and RegisR get
    /// the colour-picker grid in the Advanced tab at advanced level. Populus2, Populus3, Rebecca,
    /// Regis, CID11 and PP350 default the controller buzzer to off. Populus4 gets one extra
    /// checkbox at the end of its general settings grid.
    /// </summary>
    private static void SetOptions(XmlDocument document, ControllerType type)
    {
        switch (type)
        {
            case ControllerType.Rex:
                {
                    // For Rex only rexParameters is loaded, and that template contains this exact
                    // path, so the lookup finds the hidden EnableUnicode param and replaces its
                    // true default.
                    var node = document.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Controller language']//param[@keyword='EnableUnicode']");
                    node.Attributes["defaultvalue"].Value = "false";
                    break;
                }
            case ControllerType.RexV9:
            case ControllerType.RexF:
            case ControllerType.RegisR:
                {
                    // false selects the Advanced tab and the advanced level in AddColorPickers.
                    // These types therefore need a template with an Advanced tab, which the RegisH
                    // template has and the Populus4 one does not.
                    AddColorPickers(ref document, false);
                    break;
                }
            case ControllerType.Populus2:
            case ControllerType.Populus3:
            case ControllerType.Rebecca:
            case ControllerType.Regis:
            case ControllerType.CID11:
            case ControllerType.PP350:
                {
                    // FlagsCTRBuzzer defaults to true in every controller template that contains
                    // it; for these six types it starts off.
                    var nodeToReplace = document.SelectSingleNode("//controller//tab[@keyword='Options']//grid//param[@keyword='FlagsCTRBuzzer']");
                    nodeToReplace.Attributes["defaultvalue"].Value = "false";
                    break;
                }
            case ControllerType.Populus4:
                {
                    // The general settings grid has no keyword attribute, so it is found by its
                    // label under the Options tab.
                    var gridOrigin = document.SelectSingleNode("//controller//tab[@keyword='Options']//grid[@label='hw_general_settings']");
                    // CreateNewParameter also writes minimum and maximum for this checkbox, both
                    // 0. The type comes from DeclaredName and the level from the enum's ToString.
                    // The param lands after TimeSetFrequency, the last template entry of that grid
                    // in both templates a Populus4 type can load.
                    var param = CreateNewParameter(ref document, "FlagsDisableKMStackedKeyEv", SettingParamTypes.checkbox, "hw_Disable_KMStackedKeyEvnt",
                        0, 0, SettingParamLevel.advanced, "Disable Keymanager stacked key event", "false");
                    gridOrigin.AppendChild(param);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Adjusts the Times tab by type. RegisUI7 gains two key-manager durations from 1 to 60 with
    /// default 10. Populus4R, CID11, CID21, CID31, CID31_P and PopulusF get a TimeLastCard default
    /// of 2 and lose TimeMagnetTime. Populus4 and ZK_TF1700_BW are left as loaded. Every other type
    /// loses TimeMagnetTime if it is present. So TimeMagnetTime survives only for RegisUI7 and
    /// Populus4, and only when their template is the RegisH one.
    /// </summary>
    private static void SetTimes(XmlDocument document, ControllerType type)
    {
        switch (type)
        {
            case ControllerType.RegisUI7:
                {
                    //key manager times
                    var originGrid = document.SelectSingleNode("//controller//tab[@keyword='Times']//grid[@label='hw_durations_delays']");
                    // Both key-manager params are appended at the end of the durations grid. The
                    // grid is found by its label because it carries no keyword.
                    var elem = CreateNewParameter(ref document, "TimeKeyManagerOpenIn", SettingParamTypes.numeric, "hw_open_io_in_sec", 1, 60, SettingParamLevel.advanced, "", "10");
                    originGrid.AppendChild(elem);
                    elem = CreateNewParameter(ref document, "TimeKeyManagerOpenFor", SettingParamTypes.numeric, "hw_open_io_for_sec", 1, 60, SettingParamLevel.advanced, "", "10");
                    originGrid.AppendChild(elem);
                    break;
                }
            // Populus4 keeps its durations exactly as the template has them, TimeMagnetTime
            // included when the RegisH template was loaded.
            case ControllerType.Populus4:
                break;
            case ControllerType.Populus4R:
            case ControllerType.CID11:
            case ControllerType.CID21:
            case ControllerType.CID31:
            case ControllerType.CID31_P:
            case ControllerType.PopulusF:
                {
                    // These types default the last-card time to 2 instead of 3. The next lookup is
                    // used without a check and expects TimeMagnetTime to be present, and among the
                    // controller templates only the RegisH one has it.
                    var node = document.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeLastCard']");
                    node.Attributes["defaultvalue"].Value = "2";
                    node = document.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                    node.ParentNode.RemoveChild(node);
                    break;
                }
            case ControllerType.ZK_TF1700_BW:
                break;
            default:
                {
                    // The null check lets the same removal run on templates that never had
                    // TimeMagnetTime.
                    var node = document.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                    if (node != null)
                        node.ParentNode.RemoveChild(node);
                    break;
                }
        }
    }

    /// <summary>
    /// Turns an enum member into a select item by converting it with Convert.ToInt32, so the item
    /// text is the member's numeric value. A member declared with value 5, for example, becomes
    /// item text 5. A member whose value lies outside the int range would make the conversion throw
    /// OverflowException.
    /// </summary>
    private static XmlNode AddOption<T>(XmlNode node, string name, T value)
          where T : struct, Enum
    {
        if (!typeof(T).IsEnum)
            throw new ArgumentException("T must be of enumeration type!");

        // An int fails the Enum constraint, so this call binds to the object overload below and
        // does not recurse.
        return AddOption(node, name, Convert.ToInt32(value));
    }

    /// <summary>
    /// Appends one item to a select param: a label attribute set to name, and text set to
    /// value.ToString(). Elements come from node.OwnerDocument because a node can only be inserted
    /// into the document that created it. Returns the appended item.
    /// </summary>
    private static XmlNode AddOption(XmlNode node, string name, object value)
    {
        XmlAttribute attr = node.OwnerDocument.CreateAttribute("label");
        attr.Value = name;
        XmlElement elem = node.OwnerDocument.CreateElement("item");
        elem.Attributes.Append(attr);
        elem.InnerText = value.ToString();

        return node.AppendChild(elem);
    }

    /// <summary>
    /// Adds a grid labelled hw_inputs_enabled to the Doors tab, with one checkbox per input
    /// numbered from 0 and defaulting to true. For 3 inputs it creates Input0Enabled, Input1Enabled
    /// and Input2Enabled, with labelparam 0, 1 and 2 under the shared label param_InputXEnabled. A
    /// document without a Doors tab is left unchanged. A count of zero or less still appends the
    /// grid, just with no params.
    /// </summary>
    private static void SetInputEnabled(ref XmlDocument doc, int nummberOfInputs)
    {
        XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
        if (node == null)
            return;
        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_inputs_enabled";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);
        for (int i = 0; i < nummberOfInputs; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "Input" + i.ToString() + "Enabled";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "param_InputXEnabled";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "true";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);
        }
        // The grid goes to the end of the Doors tab, so it comes before the two polarity grids
        // that GetDefaultControllerParametersXML adds next.
        _ = node.AppendChild(elem);
    }

    /// <summary>
    /// Adds the hw_sensor_and_switch_polarity grid to the Doors tab, with two checkboxes per door
    /// numbered from 1 and defaulting to false. For 2 doors the grid holds Door1NegSensor,
    /// Door1NegSwitch, Door2NegSensor and Door2NegSwitch, in that order. A document without a Doors
    /// tab is left unchanged. SetDocumentMaxOutputs finds this grid by its label in order to
    /// rebuild it.
    /// </summary>
    private static void SetSensorAndSwitchPolarity(ref XmlDocument doc, int nummberOfSensorsAndSwitches)
    {
        XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
        if (node == null)
            return;
        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_sensor_and_switch_polarity";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);

        // The loop runs from 1 through the count inclusive, matching the door numbering of the
        // double-door grid.
        for (int i = 1; i <= nummberOfSensorsAndSwitches; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "Door" + i.ToString() + "NegSensor";
            elem1.Attributes.Append(atrs);
            // Besides the generic label and labelparam, these params carry a labelkeyword with the
            // door number built in: for door 2 that is hw_nc_sensor_door2 here and
            // hw_nc_push_button_door2 for the switch.
            atrs = doc.CreateAttribute("labelkeyword");
            atrs.Value = "hw_nc_sensor_door" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "hw_nc_sensor_doorX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);

            // The switch checkbox directly follows the sensor checkbox of the same door, so the
            // two kinds alternate through the grid.
            elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "Door" + i.ToString() + "NegSwitch";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelkeyword");
            atrs.Value = "hw_nc_push_button_door" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "hw_nc_push_button_doorX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);

        }
        _ = node.AppendChild(elem);
    }

    /// <summary>
    /// Adds the double-door grid to the Doors tab. For each door from 1 to the count it creates
    /// OutPolarityDoor{i} and DBDoor{i} checkboxes defaulting to false, so 3 doors give six params.
    /// The caller passes maxOutputs, the same count that sizes the sensor and switch grid.
    /// SetDocumentMaxOutputs locates this grid by its label.
    /// </summary>
    private static void SetPolarityAndDoubleDoorDirection(ref XmlDocument doc, int nummberOfDoubleDoors)
    {
        XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
        if (node == null)
            return;
        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_double_door_direction_with_entry_and_exit_reader_button";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);

        for (int i = 1; i <= nummberOfDoubleDoors; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "OutPolarityDoor" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "param_OutPolarityDoorX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);

            elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "DBDoor" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "param_DBDoorX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);
        }
        _ = node.AppendChild(elem);
    }


    /// <summary>
    /// Resizes the two output-based grids of an existing controller document to a new output count,
    /// leaving the input grid as it is. Both grids are looked up by label and must exist. That
    /// holds for documents from the non-basic controller path whose template has a Doors tab.
    /// </summary>
    public static void SetDocumentMaxOutputs(ref XmlDocument document, int maxOutputs)
    {
        // If either grid is missing, the RemoveAll calls below throw, so only documents that
        // already contain both grids should be passed in.
        XmlNode node = document.SelectSingleNode("//controller//tab[@keyword='Doors']//grid[@label='hw_sensor_and_switch_polarity']");
        XmlNode node2 = document.SelectSingleNode("//controller//tab[@keyword='Doors']//grid[@label='hw_double_door_direction_with_entry_and_exit_reader_button']");

        // XmlElement.RemoveAll drops the attributes as well as the children. The emptied grid
        // elements stay in the Doors tab without labels, so later label lookups find only the
        // grids appended next.
        node.RemoveAll();
        node2.RemoveAll();

        // The new grids go to the end of the Doors tab and are sized by maxOutputs alone, the same
        // count GetDefaultControllerParametersXML takes from the descriptor.
        SetSensorAndSwitchPolarity(ref document, maxOutputs);
        SetPolarityAndDoubleDoorDirection(ref document, maxOutputs);
    }

    /// <summary>
    /// Adds an mm_button grid to the Options tab with fifteen select params, KeyType_1 to
    /// KeyType_15. Each select offers 0, labelled hw_default, and -1, labelled
    /// sel_val_DisableReader, and defaults to 0. A document without an Options tab is left
    /// unchanged. Among the non-basic controller templates, the Lockart and ThirdPartyVirtual ones
    /// have no Options tab, and ZK_TF1700_BW is skipped by the caller.
    /// </summary>
    private static void SetKeyTypes(ref XmlDocument doc)
    {
        XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Options']");
        if (node == null)
            return;
        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "mm_button";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);

        // i runs from 1 to 15 because the loop stops before 16, giving one-based keywords with
        // matching labelparam values.
        for (int i = 1; i < 16; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "select";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "KeyType_" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "mm_buttonX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "0";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "Select action for button";
            elem1.Attributes.Append(atrs);
            // The two items are built inline and are identical for every button: stored text 0,
            // then stored text -1.
            XmlElement elem2 = doc.CreateElement("item");
            elem2.InnerText = "0";
            XmlAttribute atri = doc.CreateAttribute("label");
            atri.Value = "hw_default";
            elem2.Attributes.Append(atri);
            elem1.AppendChild(elem2);
            elem2 = doc.CreateElement("item");
            elem2.InnerText = "-1";
            atri = doc.CreateAttribute("label");
            atri.Value = "sel_val_DisableReader";
            elem2.Attributes.Append(atri);
            elem1.AppendChild(elem2);

            elem.AppendChild(elem1);
        }
        _ = node.AppendChild(elem);
    }


    /// <summary>
    /// Builds the settings form for a reader type. Most types load a template, then get sixteen
    /// Door1 to Door16 checkboxes in a new Options grid and eight UnblockSourceI0 to
    /// UnblockSourceI7 checkboxes in the Blocking and Enabling grid. Protocol-style readers and
    /// ControllerAsReader2 also get the colour pickers in their Options tab. RexFVirtual and
    /// RS485Wieg return a document with nothing loaded. Finger_Zk_9 returns its bare reader element
    /// unchanged. Unlike the controller builder, nothing rewrites the root type attribute, so
    /// NfcBle, for example, keeps type Protocol.
    /// </summary>
    public static XmlDocument GetDefaultReaderParametersXML(ReaderType type)
    {
        XmlDocument document = new XmlDocument();
        switch (type)
        {
            case ReaderType.Datacs:
            case ReaderType.Wifi:
            case ReaderType.Wiegand_60bit:
            case ReaderType.Wieg42:
                {
                    document.LoadXml(wiegand_customParameters);
                    // The sixteen door controls and eight unblock sources are fixed counts for
                    // every reader type here; unlike the controller grids, they are not taken from
                    // a device descriptor.
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    break;
                }
            case ReaderType.ProtocolReader:
            case ReaderType.NfcBle:
            case ReaderType.KeypadBle:
                {
                    document.LoadXml(protocolReaderParameters);
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    // true puts the colour grid in the Options tab at level options, after the
                    // door-control grid that was just added.
                    AddColorPickers(ref document, true);
                    break;
                }
            case ReaderType.RexFVirtual:
            case ReaderType.RS485Wieg:
                {
                    // No template is loaded, so the returned XmlDocument has no root element, and
                    // flattening it yields no params.
                    break;
                }
            case ReaderType.RexFReader:
            case ReaderType.ControllerAsReader:
            case ReaderType.RemoteApExit:
                {
                    // ControllerAsReader and RemoteApExit share the RexF reader template, so their
                    // documents report type RexF_reader.
                    document.LoadXml(rexFReaderParameters);
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    break;
                }
            case ReaderType.ControllerAsReader2:
                {
                    // ControllerAsReader2 is the only reader type built from the template with the
                    // CommControllerType and CommDeviceType selects.
                    document.LoadXml(controllerAsReaderParameters);
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    AddColorPickers(ref document, true);
                    break;
                }
            case ReaderType.Finger_Zk_9:
                {
                    // This template has no Options tab, and both door and blocking helpers look
                    // for one, so neither is called here.
                    document.LoadXml(ZK_Finger_9_Parameters);
                    break;
                }
            case ReaderType.ANPR:
                {
                    // ANPR readers get the same sixteen door controls and eight unblock sources as
                    // the card reader types.
                    document.LoadXml(anprReaderParameters);
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    break;
                }
            default:
                {
                    // Every other reader type gets the plain Wiegand form with the standard door
                    // and unblock additions.
                    document.LoadXml(wiegandParameters);
                    setDoorControl(ref document, 16);
                    setBlockingAndEnabling(ref document, 8);
                    break;
                }
        }

        return document;
    }

    /// <summary>
    /// Flattens a reader form into defaults keyed by prefix plus keyword. With prefix " R2_ ",
    /// trimmed to R2_, Door1 becomes R2_Door1 and Direction becomes R2_Direction. Reader types that
    /// load no template, or only the bare fingerprint one, give no entries.
    /// </summary>
    public static FentevoData GetDefaultReaderParametersListJD(ReaderType type, string keywordPrefix)
    {
        // Trim runs first, so a null prefix throws NullReferenceException before any document is
        // built.
        keywordPrefix = keywordPrefix.Trim();
        FentevoData data = new FentevoData();
        XmlDocument document = GetDefaultReaderParametersXML(type);
        // SelectNodes with //param covers params at any depth. Each param must have keyword and
        // defaultvalue attributes, since the indexer returns null for a missing attribute and
        // reading InnerText would then throw.
        XmlNodeList list = document.SelectNodes("//param");
        foreach (XmlNode node in list)
        {
            // Values are copied as attribute text without parsing, like the controller flattening,
            // but the key gets the trimmed prefix.
            data.Add(keywordPrefix + node.Attributes["keyword"].InnerText, node.Attributes["defaultvalue"].InnerText);
        }
        return data;
    }

    /// <summary>
    /// Appends a hw_door_control grid with checkboxes Door1 through Door{count}, numbered from 1
    /// and defaulting to false. The XPath has no controller or reader step, so it takes the first
    /// Options tab anywhere in the document. Every reader template passed here has exactly one. The
    /// result is used without a check, so the tab must exist.
    /// </summary>
    private static void setDoorControl(ref XmlDocument doc, int nummberOfControls)
    {
        XmlNode node = doc.SelectSingleNode("//tab[@keyword='Options']");
        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_door_control";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);
        // The loop runs from 1 through the count inclusive: a count of 16 gives Door1 to Door16,
        // with labelparam equal to the door number.
        for (int i = 1; i <= nummberOfControls; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "Door" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "param_DoorX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            elem.AppendChild(elem1);
        }
        _ = node.AppendChild(elem);
    }

    /// <summary>
    /// Adds checkboxes UnblockSourceI0 to UnblockSourceI{count-1} into the existing Blocking and
    /// Enabling grid, numbered from 0 and defaulting to false. No new grid is created. That grid is
    /// found by its keyword attribute inside the Options tab, and every template passed here has
    /// it.
    /// </summary>
    private static void setBlockingAndEnabling(ref XmlDocument doc, int nummberOfBlocks)
    {
        XmlNode node = doc.SelectSingleNode("//tab[@keyword='Options']//grid[@keyword='Blocking and Enabling']");
        XmlAttribute atrs;
        for (int i = 0; i < nummberOfBlocks; i++)
        {
            XmlElement elem1 = doc.CreateElement("param");
            atrs = doc.CreateAttribute("type");
            atrs.Value = "checkbox";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("keyword");
            atrs.Value = "UnblockSourceI" + i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("label");
            atrs.Value = "param_UnblockSourceIX";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("labelparam");
            atrs.Value = i.ToString();
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("level");
            atrs.Value = "advanced";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("desc");
            atrs.Value = "";
            elem1.Attributes.Append(atrs);
            atrs = doc.CreateAttribute("defaultvalue");
            atrs.Value = "false";
            elem1.Attributes.Append(atrs);
            // Each param is appended straight to the existing grid, after its three template
            // checkboxes Blocked, BlockKbdWithReader and NoBlockStatusResetAtIOReset.
            node.AppendChild(elem1);
        }
    }

    /// <summary>
    /// Adds the mm_screen_keypads_color_settings grid with four colorpicker params, in order:
    /// ColorsIdle, ColorsBlocked, ColorsApproved and ColorsRejected. IsProtocol chooses both the
    /// target tab and the level. True uses the first Options tab with level options, as for
    /// readers. False uses the first Advanced tab with level advanced, as for controllers. The
    /// chosen tab must exist, because its node is used without a check. Default colours are
    /// six-character strings written as given.
    /// </summary>
    private static void AddColorPickers(ref XmlDocument doc, bool IsProtocol)
    {
        XmlNode node;
        string levelType;
        if (IsProtocol)
        {
            node = doc.SelectSingleNode("//tab[@keyword='Options']");
            // options appears as a level value only here; every template and other helper writes
            // basic or advanced.
            levelType = "options";
        }
        else
        {
            node = doc.SelectSingleNode("//tab[@keyword='Advanced']");
            levelType = "advanced";
        }

        XmlElement elem = doc.CreateElement("grid");
        XmlAttribute atrs = doc.CreateAttribute("label");
        atrs.Value = "mm_screen_keypads_color_settings";
        elem.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("description");
        atrs.Value = "";
        elem.Attributes.Append(atrs);

        // Each of the four colour params is built the same way; only keyword, label and
        // defaultvalue differ.
        XmlElement elem1 = doc.CreateElement("param");
        //color param "IDLE"
        atrs = doc.CreateAttribute("type");
        atrs.Value = "colorpicker";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("keyword");
        atrs.Value = "ColorsIdle";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_color_idle";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("level");
        atrs.Value = levelType;
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("desc");
        atrs.Value = "";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("defaultvalue");
        atrs.Value = "302000";
        elem1.Attributes.Append(atrs);
        elem.AppendChild(elem1);

        //color param "BLOCKED"
        elem1 = doc.CreateElement("param");
        atrs = doc.CreateAttribute("type");
        atrs.Value = "colorpicker";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("keyword");
        atrs.Value = "ColorsBlocked";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_color_blocked";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("level");
        atrs.Value = levelType;
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("desc");
        atrs.Value = "";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("defaultvalue");
        atrs.Value = "0000FF";
        elem1.Attributes.Append(atrs);
        elem.AppendChild(elem1);

        //color param "APPROVED"
        elem1 = doc.CreateElement("param");
        atrs = doc.CreateAttribute("type");
        atrs.Value = "colorpicker";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("keyword");
        atrs.Value = "ColorsApproved";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_color_allowed";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("level");
        atrs.Value = levelType;
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("desc");
        atrs.Value = "";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("defaultvalue");
        atrs.Value = "00FF00";
        elem1.Attributes.Append(atrs);
        elem.AppendChild(elem1);

        //color param "REJECTED"
        elem1 = doc.CreateElement("param");
        atrs = doc.CreateAttribute("type");
        atrs.Value = "colorpicker";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("keyword");
        atrs.Value = "ColorsRejected";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("label");
        atrs.Value = "hw_color_rejected";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("level");
        atrs.Value = levelType;
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("desc");
        atrs.Value = "";
        elem1.Attributes.Append(atrs);
        atrs = doc.CreateAttribute("defaultvalue");
        atrs.Value = "FF0000";
        elem1.Attributes.Append(atrs);
        elem.AppendChild(elem1);


        // The colour grid becomes the last child of the chosen tab.
        _ = node.AppendChild(elem);
    }
    /// <summary>
    /// Sets one attribute through SetNamedItem, which replaces an existing attribute of the same
    /// name. Calling it twice with one name therefore leaves a single attribute holding the later
    /// value.
    /// </summary>
    private static void SetNodeAttribute(ref XmlDocument doc, ref XmlNode node, string attrName, string attrValue)
    {
        XmlAttribute xa = doc.CreateAttribute(attrName);
        xa.Value = attrValue;
        _ = node.Attributes.SetNamedItem(xa);
    }
    /// <summary>
    /// Builds a detached param element and returns it; the caller must append it to a grid. It
    /// writes type, keyword, label, minimum, maximum, level, desc and defaultvalue in that order.
    /// min and max are always written as integer text, even for checkboxes, where the Populus4 call
    /// passes 0 and 0.
    /// </summary>
    private static XmlNode CreateNewParameter(ref XmlDocument doc, string keyword, SettingParamTypes paramType, string label,
       int min, int max, SettingParamLevel level, string description, string defaultValue)
    {
        XmlNode node = doc.CreateElement("param");
        // The element and its attributes are created by the same doc, so they can be joined and
        // later appended to a grid in that document.
        SetNodeAttribute(ref doc, ref node, "type", paramType.DeclaredName());
        SetNodeAttribute(ref doc, ref node, "keyword", keyword);
        SetNodeAttribute(ref doc, ref node, "label", label);
        SetNodeAttribute(ref doc, ref node, "minimum", min.ToString());
        SetNodeAttribute(ref doc, ref node, "maximum", max.ToString());
        // level is written with the enum's ToString, which gives the member name, so
        // SettingParamLevel.advanced becomes the text advanced, as in the templates.
        SetNodeAttribute(ref doc, ref node, "level", level.ToString());
        SetNodeAttribute(ref doc, ref node, "desc", description);
        SetNodeAttribute(ref doc, ref node, "defaultvalue", defaultValue);
        return node;
    }


    #endregion

}
