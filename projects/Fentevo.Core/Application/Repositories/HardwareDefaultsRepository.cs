/*
 * Builds default hardware configuration: fixed lists of supported controller and reader types,
 * plus XML parameter documents for controllers, readers and communication lines, each starting
 * from a ParameterDefaults template. A controller document gets several additions in turn. These
 * are macro choices on button parameters, an EventMacros tab (skipped for FENVIROEmbedded), custom
 * keypad selectors for some types, a license-dependent CardLng default, and finally top-level
 * macros elements filtered by macro type and controller type. A reader document loses its ANPR
 * credential parameters without a license, and controller-as-reader types get communication line
 * choices. The list-returning methods flatten a document's param elements into keyword and default
 * value pairs. The helpers change the XmlDocument in place and read the global macro, keypad,
 * event type and communication collections on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRia;
using System.Xml;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories
{
	/// <summary>
	/// Has no fields, so every call rebuilds its result from the templates and the current object
	/// collections.
	/// </summary>
	public class HardwareDefaultsRepository
	{
        /// <summary>
        /// Deffines the reader types supported by controller types (associated to each controller parameter)
        /// </summary>
        /// <returns></returns>
        public static List<ReaderType> GetSupportedReaderTypes(ControllerType type)
        {
            // A new list is built on each call in a fixed order, so a caller can add or remove
            // entries without affecting later calls.
            List<ReaderType> items = new List<ReaderType>();
            items.Add(ReaderType.Generic_WiegandUSB);
            items.Add(ReaderType.Generic_RS232);
            items.Add(ReaderType.FentevoRP);
            items.Add(ReaderType.Cn725x_W);
            items.Add(ReaderType.Cn573x_W);
            items.Add(ReaderType.Cn520x_W);
            items.Add(ReaderType.FENVIRO_Nano_TCA);
            items.Add(ReaderType.FENVIRO_Nano_ACE);
            items.Add(ReaderType.FENVIRO_Nano_ACE_MINI);
            items.Add(ReaderType.FENVIRO_Nano_IO);
            items.Add(ReaderType.FENVIRO_Nano_IO_MINI);
            items.Add(ReaderType.FENVIRO_Nano_RLY_2);
            items.Add(ReaderType.FENVIRO_Nano_40);
            items.Add(ReaderType.FENVIRO18b);
            items.Add(ReaderType.FENVIRO6);
            items.Add(ReaderType.FENVIRO6RD);
            items.Add(ReaderType.FENVIRO6RD_W);
            items.Add(ReaderType.FENVIRO6W);
            items.Add(ReaderType.IRIS);
            items.Add(ReaderType.FENVIRO18);

            items.Add(ReaderType.MifareClassic);
            items.Add(ReaderType.MifareDesfire);
            items.Add(ReaderType.OMNIKEY);
            items.Add(ReaderType.FENVIRO20_W);
            items.Add(ReaderType.FENVIRO20);

            return items;
        }

        /// <summary>
        /// Defines all supported controller types that may be obtained from one of controllers or created by administrator
        /// </summary>
        /// <returns></returns>
        public static List<ControllerType> GetSupportedControllerTypes()
        {
            // Built fresh per call like the reader list; the order of additions is the order
            // callers receive.
            List<ControllerType> types = new List<ControllerType>();
            types.Add(ControllerType.JACU141R1000);
            types.Add(ControllerType.JACUIO14100);
            types.Add(ControllerType.JACUIO1410);
            types.Add(ControllerType.JACUIO288);
            types.Add(ControllerType.JACUCM4);
            types.Add(ControllerType.JACUCMRS1);
            types.Add(ControllerType.JACUCMUSB1);
            types.Add(ControllerType.JACUAE12);
            types.Add(ControllerType.JACUAE10);
            types.Add(ControllerType.VirtalCloud);
            types.Add(ControllerType.Generic);
            types.Add(ControllerType.Generic_RS232);
            types.Add(ControllerType.JACUCMUSB2);
            types.Add(ControllerType.FENVIROSingle);
            types.Add(ControllerType.JACUD2);
            types.Add(ControllerType.JACUSC1);
            types.Add(ControllerType.JANTARGATE);
            types.Add(ControllerType.JACUD2W);
            types.Add(ControllerType.JCPM);
            types.Add(ControllerType.JACUIO14300);
            types.Add(ControllerType.JACUIO1430);
            types.Add(ControllerType.JANTARBC);
            types.Add(ControllerType.CSAM141E);
            types.Add(ControllerType.CSAM141);
            types.Add(ControllerType.CSAM121);
            types.Add(ControllerType.CSAEM11E);
            types.Add(ControllerType.CSAEM11);
            types.Add(ControllerType.JACUD3);
            types.Add(ControllerType.JACUIO14120);
            types.Add(ControllerType.JACUIO1412);
            types.Add(ControllerType.JACUD3E);
            types.Add(ControllerType.JACUD2S);
            types.Add(ControllerType.JACUIOFP14400);
            types.Add(ControllerType.JACUIOFP14200);
            types.Add(ControllerType.JACUXLU10);
            types.Add(ControllerType.JACUIO888);
            types.Add(ControllerType.JACUIO14400);
            types.Add(ControllerType.FENVIROEmbedded);


            return types;
        }

        /// <summary>
        /// Defines the default controller parameters for each of defined controller types (>> e.g. see ParameterDefaults.cs file)
        /// </summary>
        /// <param name="type">Controller type</param>
        /// <param name="basic">Defines whether to return advanced or just basic list of default parameters</param>
        /// <returns></returns>
        public static XmlDocument GetDefaultControllerParameters(ControllerType type, bool basic)
        {
            // The template comes first, because every step below selects nodes from it or appends
            // to its controller root; basic picks the reduced template.
            XmlDocument document = ParameterDefaults.GetDefaultControllerParametersXML(type, basic);

            // Fills the mm_button parameters of the Options tab with one item per macro before any
            // other additions.
            SetKeyTypeMacros(ref document);

			// FENVIROEmbedded controllers get no EventMacros tab, so their parameter list has no
			// EventMacro_ keywords.
			if (type != ControllerType.FENVIROEmbedded)
				SetContollerEventMacros(ref document);
				
			// Only the listed types get the CustomKeypadFile parameter, and possibly
			// CustomKeypadId; every other type leaves the template without keypad selectors.
			switch(type)
			{
				case ControllerType.JACUIO14200:
				case ControllerType.CSAEM11E:
				case ControllerType.CSAEM11:
				case ControllerType.JACUIO1412:
				case ControllerType.CSAM121:
				case ControllerType.JACUIO14120:
				case ControllerType.JACUD3E:
				case ControllerType.JACUCM4:
				case ControllerType.JACUCMRS1:
					SetCustomKeypads(type, ref document);
					break;
			}

            // If any one of the three licenses is held, the CardLng default becomes "24". A
            // template without that parameter is left unchanged, because the lookup then returns
            // null.
            if (CodeksConfigManager.haveLicense(6, 0) || CodeksConfigManager.haveLicense(5,0) || CodeksConfigManager.haveLicense(4,0) )
			{
                XmlNode cardLengthParam = document.SelectSingleNode("//controller//tab[@keyword='Options']//grid//param[@keyword='CardLng']");

                if (cardLengthParam != null)
				{
                    cardLengthParam.Attributes["defaultvalue"].Value = "24";
				}
            }

			//dodavanje definisanih makroa u odgovarajuće liste, na koje se onda mape keypad eventi
			List<Macro> macros = FentevoObjectCollection<Macro>.GetAll();
            // When the macro collection returns null, no macros elements are added and the
            // document is returned as built so far.
            if (macros != null)
            {
                foreach (Macro macro in macros)
                {
                    // Macros with Show false are never added here, whatever their type.
                    if (macro.Show)
					{
                        // Interval-type macros go only to JACUD2, JCPM and JACUIO1430, and SWITCH
                        // macros only to the long list below; any other macro type goes to every
                        // controller. For example, a SWITCH macro with Id 7 named Gate adds a
                        // macros element with id 7 and text Gate for JACUCM4, but nothing for
                        // JCPM.
                        switch (macro.Type)
                        {
                            case MacroType.INTERVAL:
							case MacroType.INTERVAL_RELEASE:
							case MacroType.PERSON_INTERVAL_RELEASE:
								if (type == ControllerType.JACUD2 || type == ControllerType.JCPM ||
									type == ControllerType.JACUIO1430)
								{
									// Each accepted macro becomes a macros element that is a
									// direct child of the root, not inside any tab, with the macro
									// Id as attribute and its Name as text.
									XmlElement newElement = document.CreateElement("macros");
									newElement.SetAttribute("id", macro.Id.ToString());
									newElement.InnerText = macro.Name;
									document.DocumentElement.AppendChild(newElement);
								}
								break;
							case MacroType.SWITCH:
								if(	type == ControllerType.JACU141R1000  ||
									type == ControllerType.JACUCM4  ||
									type == ControllerType.JACUCMRS1  ||
									type == ControllerType.JACUCMUSB2  ||
                                    type == ControllerType.FENVIROSingle  ||
                                    type == ControllerType.JACUSC1 ||
                                    type == ControllerType.JACUD2W ||
									type == ControllerType.JANTARBC ||
									type == ControllerType.CSAM121||
									type == ControllerType.CSAEM11E ||
									type == ControllerType.CSAEM11 ||
									type == ControllerType.JACUD3 ||
                                    type == ControllerType.JACUIO1412 ||
                                    type == ControllerType.JACUIO14120 ||
									type == ControllerType.JACUD3E ||
									type == ControllerType.JACUIOFP14400 ||
									type == ControllerType.JACUIOFP14200)
                                {
                                    XmlElement newElement = document.CreateElement("macros");
                                    newElement.SetAttribute("id", macro.Id.ToString());
                                    newElement.InnerText = macro.Name;
                                    document.DocumentElement.AppendChild(newElement);
                                }
                                break;
                            default:
                                // Same element shape as the two filtered cases above, but with no
                                // controller-type condition.
                                XmlElement newMacroElement = document.CreateElement("macros");
                                newMacroElement.SetAttribute("id", macro.Id.ToString());
                                newMacroElement.InnerText = macro.Name;
                                document.DocumentElement.AppendChild(newMacroElement);
                                break;
                        }
                    }
                }
            }


            return document;
        }

        /// <summary>
        /// The absolute path requires controller to be the root element. Each matching param gets
        /// one item per macro, with Id as value and Name as label, and macros are not filtered by
        /// Show here. With 3 button params and 4 macros, 12 items are appended.
        /// </summary>
        private static void SetKeyTypeMacros(ref XmlDocument doc)
        {
            XmlNodeList nodes = doc.SelectNodes("/controller/tab[@keyword='Options']/grid[@label='mm_button']/param");
            foreach (XmlNode node in nodes)
            {
                foreach (Macro macro in FentevoObjectCollection<Macro>.GetAll())
                {
                    XmlElement item = doc.CreateElement("item");
                    item.InnerText = macro.Id.ToString();
                    XmlAttribute label = doc.CreateAttribute("label");
                    label.Value = macro.Name;
                    item.Attributes.Append(label);
                    node.AppendChild(item);
                }
            }
        }

        /// <summary>
        /// Adds up to two select parameters directly under the controller root rather than inside a
        /// tab. CustomKeypadFile lists keypad files, and CustomKeypadId lists stored keypad objects
        /// when license (8, 2) is held. Both lists are sorted by keypad name, and both keep only
        /// keypads whose display resolution CheckScreenResoluton accepts for this controller type.
        /// </summary>
        private static void SetCustomKeypads(ControllerType type, ref XmlDocument doc)
        {
            // The descendant search returns the first controller element, which is where both
            // parameters are appended.
            XmlNode controller = doc.SelectSingleNode("//controller");
            XmlElement param = doc.CreateElement("param");
            XmlAttribute attr = doc.CreateAttribute("type");
            attr.Value = "select";
            param.Attributes.Append(attr);
            attr = doc.CreateAttribute("keyword");
            attr.Value = "CustomKeypadFile";
            param.Attributes.Append(attr);
            attr = doc.CreateAttribute("label");
            attr.Value = "hw_custom_keypad_name";
            param.Attributes.Append(attr);
            attr = doc.CreateAttribute("level");
            attr.Value = "basic";
            param.Attributes.Append(attr);
            attr = doc.CreateAttribute("defaultvalue");
            attr.Value = "";
            param.Attributes.Append(attr);
            attr = doc.CreateAttribute("desc");
            attr.Value = "Select one of defined screen keypads";
            param.Attributes.Append(attr);

            // The blank first item matches the empty defaultvalue above, so an unconfigured
            // controller shows no keypad selected.
            XmlElement item = doc.CreateElement("item");
            item.InnerText = "";
            attr = doc.CreateAttribute("label");
            attr.Value = "";
            item.Attributes.Append(attr);
            param.AppendChild(item);

            // The dictionary key is the keypad file, which becomes the stored value, while the
            // keypad name is shown as the label and drives the sort.
            foreach (var keypad in CodeksConfigManager.CustomKeypadFiles.OrderBy(k => k.Value.KeypadName))
            {
                string keypadFile = keypad.Key;
                ScrKeypad customKeypad = keypad.Value;
                // Keypads whose DisplayRes does not suit this controller type are left out of the
                // list.
                if (!FentevoDevices.CheckScreenResoluton(type, customKeypad.DisplayRes))
                {
                    continue;
                }
                item = doc.CreateElement("item");
                item.InnerText = keypadFile;
                attr = doc.CreateAttribute("label");
                attr.Value = customKeypad.KeypadName;
                item.Attributes.Append(attr);
                param.AppendChild(item);
            }
            // Appended even when every keypad was filtered out, which leaves only the blank
            // choice.
            controller.AppendChild(param);

            // The second selector needs this license and shares the label of the first, but it
            // stores keypad Ids instead of file names.
            if(CodeksConfigManager.haveLicense(8, 2))
			{
                List<ScrKeypad>  keypads = FentevoObjectCollection<ScrKeypad>.GetAll();

                // Without stored keypads no CustomKeypadId parameter is added at all, rather than
                // one with only a blank choice.
                if (keypads != null && keypads.Count > 0)
				{
                    param = doc.CreateElement("param");
                    attr = doc.CreateAttribute("type");
                    attr.Value = "select";
                    param.Attributes.Append(attr);
                    attr = doc.CreateAttribute("keyword");
                    attr.Value = "CustomKeypadId";
                    param.Attributes.Append(attr);
                    attr = doc.CreateAttribute("label");
                    attr.Value = "hw_custom_keypad_name";
                    param.Attributes.Append(attr);
                    attr = doc.CreateAttribute("level");
                    attr.Value = "basic";
                    param.Attributes.Append(attr);
                    attr = doc.CreateAttribute("defaultvalue");
                    // "-1" is the default, and it matches the blank first item below, standing for
                    // no keypad chosen.
                    attr.Value = "-1";
                    param.Attributes.Append(attr);
                    attr = doc.CreateAttribute("desc");
                    attr.Value = "Select one of defined screen keypads";
                    param.Attributes.Append(attr);

                    item = doc.CreateElement("item");
                    item.InnerText = "-1";
                    attr = doc.CreateAttribute("label");
                    attr.Value = "";
                    item.Attributes.Append(attr);
                    param.AppendChild(item);

					foreach (ScrKeypad k in keypads.OrderBy(k => k.KeypadName))
					{
						if (!FentevoDevices.CheckScreenResoluton(type, k.DisplayRes))
						{
							continue;
						}
						item = doc.CreateElement("item");
						// The item value is the keypad Id, so the saved parameter refers to the
						// stored keypad object rather than to a file.
						item.InnerText = k.Id.ToString();
						attr = doc.CreateAttribute("label");
						attr.Value = k.KeypadName;
						item.Attributes.Append(attr);
						param.AppendChild(item);
					}
					controller.AppendChild(param);
				}
			}
		}

		/// <summary>
		/// Defines the default reader parameters for each of the defined reader types (>> e.g. see ParameterDefaults.cs file)
		/// </summary>
		/// <param name="type">Reader type</param>
		/// <returns></returns>
		public static XmlDocument GetDefaultReaderParameters(ReaderType type, Session session = null)
        {
            // Session is used only to pick the translation language for the extra protocol bus
            // entry; when it is null, a null language is passed to Translate.
            XmlDocument document = ParameterDefaults.GetDefaultReaderParametersXML(type);

			// Without license (7, 1), AnprUsername and AnprPassword are removed wherever they
			// appear under reader. They are then also missing from GetDefaultReaderParametersList.
			if (!CodeksConfigManager.haveLicense(7, 1))
			{
                XmlNode anprUsername = document.SelectSingleNode("//reader//param[@keyword='AnprUsername']");
                XmlNode anprPassword = document.SelectSingleNode("//reader//param[@keyword='AnprPassword']");
                if (anprUsername != null) anprUsername.ParentNode.RemoveChild(anprUsername);
                if (anprPassword != null) anprPassword.ParentNode.RemoveChild(anprPassword);
			}


            // Reader types that are controllers acting as readers get their CommLineId parameter
            // filled with one item per communication line.
            if (FentevoDevices.IsControllerAsReader(type))
            {
                XmlNode paramNode = document.SelectSingleNode("//reader//param[@keyword='CommLineId']");

                List<Fentevo.Domain.Communication> comms = FentevoObjectCollection<Fentevo.Domain.Communication>.GetAll();

                // For FENVIRO_Nano_RLY_2, an extra entry with Id 0 and the translated protocol bus
                // name is added, so the bus can be chosen alongside the real lines.
                if (type == ReaderType.FENVIRO_Nano_RLY_2)
				{
                    comms.Insert(	0, 
									new Fentevo.Domain.Communication()
										{ 	
											Id = 0, 
											Name = TranslationManager.Translate("hw_protocol_bus", "Protocol bus", session?.Language)
								    	});
				}

                // Items are ordered by Name, so the insert position above does not decide where
                // the Id 0 entry appears. The value is the line Id and the label is its Name.
                foreach (Fentevo.Domain.Communication comm in comms.OrderBy(c => c.Name))
                {
                    XmlElement item = document.CreateElement("item");

                    item.InnerText = comm.Id.ToString();
                    XmlAttribute label = document.CreateAttribute("label");
                    label.Value = comm.Name;
                    item.Attributes.Append(label);
                    paramNode.AppendChild(item);
                }
            }


            return document;
        }

        /// <summary>
        /// Defines the default reader parameters for the reader type (>> e.g. see ParameterDefaults.cs file)
        /// </summary>
        public static List<ReaderParameter> GetDefaultReaderParametersList(ReaderType type)
        {
            // Reads only the keyword and defaultvalue attributes of each param, so the
            // communication items added for controller-as-reader types do not change the result.
            // The ANPR removal does change it.
            List<ReaderParameter> readerParameters = new List<ReaderParameter>();

            XmlDocument document = GetDefaultReaderParameters(type);

            // The descendant search collects param elements at any depth, whether or not they sit
            // inside tabs or grids.
            XmlNodeList parameters = document.SelectNodes("//param");

            foreach (XmlNode parameter in parameters)
            {
                ReaderParameter p = new ReaderParameter();
                p.Keyword = parameter.Attributes["keyword"].InnerText;
                p.Value = parameter.Attributes["defaultvalue"].InnerText;
                readerParameters.Add(p);
            }

            return readerParameters;
        }


        /// <summary>
        /// Defines the List of default Communication Parameters
        /// </summary>
        public static List<CommunicationParameter> GetDefaultCommunicationParametersList(CommType type)
        {
            List<CommunicationParameter> communicationParameters = new List<CommunicationParameter>();

            // Unlike the reader and controller lists, the communication template is used exactly
            // as ParameterDefaults returns it, with nothing added or removed.
            XmlDocument document = ParameterDefaults.GetDefaultCommunicationParametersXML(type);

            XmlNodeList parameters = document.SelectNodes("//param");

            foreach (XmlNode parameter in parameters)
            {
                CommunicationParameter p = new CommunicationParameter();
                p.Keyword = parameter.Attributes["keyword"].InnerText;
                p.Value = parameter.Attributes["defaultvalue"].InnerText;
                communicationParameters.Add(p);
            }

            return communicationParameters;
        }

        /// <summary>
        /// Defines the List of default Controller Parameters for exact controller type
        /// </summary>
        public static List<ControllerParameter> GetDefaultControllerParameters(int ctrlId, ControllerType tip, bool basic = false)
        {
            // The full controller document is built first, so the result also holds the
            // EventMacro_ and custom keypad parameters along with the template ones. Every entry
            // gets ctrlId as its Parent.
            List<ControllerParameter> parameters = new List<ControllerParameter>();

            XmlDocument document = GetDefaultControllerParameters(tip, basic);

            // Matches param elements anywhere in the document. The top-level macros elements are
            // not param elements, so they add no entries.
            XmlNodeList parametersNodes = document.GetElementsByTagName("param");

            foreach(XmlNode parameter in parametersNodes)
            {
                ControllerParameter p = new ControllerParameter();

                p.Parent = ctrlId;
                p.Keyword = parameter.Attributes.GetNamedItem("keyword").Value;
                // Parameters without a defaultvalue attribute get an empty value. The EventMacro_
                // parameters are built without one, so each of them ends up as "".
                p.Value = "";
                if (parameter.Attributes.GetNamedItem("defaultvalue") != null)
                {
                    p.Value = parameter.Attributes.GetNamedItem("defaultvalue").Value;
                }

                parameters.Add(p);
            }

            return parameters;
        }

        /// <summary>
        /// Used for defining specific event macros that can be set to each event
        /// </summary>
        /// <param name="doc"></param>
        public static void SetContollerEventMacros(ref XmlDocument doc)
        {


            // Adds one EventMacros tab holding a single mm_events grid, with one select parameter
            // per event type and the same macro choices in each. It is public and appends a new
            // tab on every call, so calling it twice on one document gives two tabs.
            XmlNode controller = doc.SelectSingleNode("//controller");
            XmlElement tabNode = doc.CreateElement("tab");
            XmlAttribute keyworAtt = doc.CreateAttribute("keyword");
            keyworAtt.Value = "EventMacros";
            tabNode.Attributes.Append(keyworAtt);
            keyworAtt = doc.CreateAttribute("label");
            keyworAtt.Value = "hw_macros_on_event";
            tabNode.Attributes.Append(keyworAtt);


            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute labelAtt = doc.CreateAttribute("label");
            labelAtt.Value = "mm_events";
            grid.Attributes.Append(labelAtt);
            labelAtt = doc.CreateAttribute("description");
            labelAtt.Value = "";
            grid.Attributes.Append(labelAtt);

            // Both lists are read once and reused for every event type, so each parameter offers
            // the same macros in the same order.
            List<Macro> macros = MacrosRepository.GetAllVisibleMacros();
            List<EventType> eventTypes = EventTypesRepository.GetAll();

            foreach (EventType eventType in eventTypes)
            {
                XmlElement paramNode = doc.CreateElement("param");
                XmlAttribute typeAtt = doc.CreateAttribute("type");
                typeAtt.Value = "select";
                paramNode.Attributes.Append(typeAtt);
                typeAtt = doc.CreateAttribute("keyword");
                // The keyword carries the event type Id. For example, event type 12 gives
                // EventMacro_12, which is how a saved macro choice is tied to its event.
                typeAtt.Value = "EventMacro_" + eventType.Id.ToString();
                paramNode.Attributes.Append(typeAtt);
                typeAtt = doc.CreateAttribute("label");
                // The event type Name is the label only when TranslationKeyword is null or empty;
                // otherwise the keyword is used as the label.
                typeAtt.Value = String.IsNullOrEmpty(eventType.TranslationKeyword) ? eventType.Name : eventType.TranslationKeyword;
                paramNode.Attributes.Append(typeAtt);
                typeAtt = doc.CreateAttribute("level");
                typeAtt.Value = "advanced";
                paramNode.Attributes.Append(typeAtt);

                // The first item has value 0 and label am_fd_choose, and it is placed before the
                // macro items.
                XmlElement itemNode = doc.CreateElement("item");
                itemNode.InnerText = "0";
                XmlAttribute labelAttr = doc.CreateAttribute("label");
                labelAttr.Value = "am_fd_choose";
                itemNode.Attributes.Append(labelAttr);
                paramNode.AppendChild(itemNode);

                foreach (Macro macro in macros)
                {
                    itemNode = doc.CreateElement("item");
                    itemNode.InnerText = macro.Id.ToString();
                    labelAttr = doc.CreateAttribute("label");
                    labelAttr.Value = macro.Name;
                    itemNode.Attributes.Append(labelAttr);
                    paramNode.AppendChild(itemNode);
                }
                grid.AppendChild(paramNode);
            }
            tabNode.AppendChild(grid);
            // The tab is appended to the root only after all its parameters are built, so it ends
            // up after every template tab.
            controller.AppendChild(tabNode);
        }

        /// <summary>
        /// For PGA devices if necessary based on shell variant set maximal number of doors in document
        /// </summary>
        /// <param name="document"></param>
        /// <param name="maxOutputs"></param>
        public static void SetControllerMaxOutputs(ref XmlDocument document, int maxOutputs)
        {
            // Passes the document by ref to ParameterDefaults, which does the actual work.
            ParameterDefaults.SetDocumentMaxOutputs(ref document, maxOutputs);
        }
    }
}
