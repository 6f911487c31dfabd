/*
 * Builds a table that maps each feature name to its XML element type and a formatted tip. It reads
 * an XML reference embedded in the assembly as a manifest resource. The reader moves through the
 * document by fixed counts of Read calls rather than by element names, so each step assumes one
 * exact nesting and child order inside every feature. If that layout changes, the reader picks up
 * the wrong values or throws. The table is filled once, in the constructor, and its setter is
 * private.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.VisualStudio.Core.Imaging;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Adornments;

namespace FeatureCompletion
{
    public class SfncLoader
    {  // See https://www.emva.org/wp-content/uploads/GenICam_SFNC_v2_7.pdf and https://www.emva.org/wp-content/uploads/GenICamPackageV1_2.zip

        public SfncLoader()
        {
            ReadCompletionItems();
        }

        public Dictionary<string, (string sfncType, ContainerElement quickInfoContent)> FeatureNameToSfncTypeAndDescription
        {
            get;
            private set;
        }

        private void ReadCompletionItems()
        {
            FeatureNameToSfncTypeAndDescription = new Dictionary<string, (string sfncType, ContainerElement quickInfoContent)>();

            string RegisterDescriptionPath = "FeatureCompletion.SFNC_Device_Reference_Version_2_7_0_Schema_1_1.xml";

            Assembly assembly = Assembly.GetExecutingAssembly();

            // GetManifestResourceStream gives null when no resource has this name, and the
            // StreamReader constructor then throws, so the SfncLoader cannot be created.
            using (Stream stream = assembly.GetManifestResourceStream(RegisterDescriptionPath))
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With comments and whitespace-only text skipped, each Read lands on an element,
                // its text or an end tag, and the fixed Read counts below depend on that.
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.CloseInput = true;
                using (XmlReader register_reader = XmlReader.Create(new StringReader(reader.ReadToEnd()), settings))
                {
                    register_reader.MoveToContent();
                    // After the root start tag, the two ReadOuterXml calls skip its first two
                    // child elements whole, and the loop then treats each remaining child as a
                    // category.
                    register_reader.ReadStartElement("RegisterDescription");
                    register_reader.ReadOuterXml();
                    register_reader.ReadOuterXml();

                    // Runs until the root's end tag. An empty category element holds no features
                    // and is stepped over.
                    while (register_reader.NodeType != XmlNodeType.EndElement)
                    {
                        if (register_reader.IsEmptyElement)
                        {
                            register_reader.Read();  // Go to next element.
                        }
                        else
                        {
                            // The category's Comment attribute becomes the Category line of every
                            // feature inside it.
                            string category = register_reader["Comment"];
                            register_reader.Read();  // Category element start tag - first inner element start tag
                            // Each pass reads one feature, and its element name, such as
                            // Enumeration, is stored as the feature type.
                            while (register_reader.NodeType != XmlNodeType.EndElement)  // Next category element start tag
                            {
                                string sfncType = register_reader.Name;
                                string name = register_reader["Name"];  // Feature name
                                // From here the reader moves by position. The first child's text
                                // is taken as the description. Several nested start tags are then
                                // passed to reach the text used as visibility, and the text after
                                // that is read and dropped.
                                register_reader.Read();  // start tag
                                register_reader.Read();
                                string description = register_reader.ReadContentAsString();
                                register_reader.Read();  // end tag
                                register_reader.Read();
                                register_reader.Read();  // start tag
                                register_reader.Read();  // start tag
                                register_reader.Read();  // start tag
                                register_reader.Read();  // start tag
                                register_reader.Read();
                                register_reader.Read();
                                string visibility = register_reader.ReadContentAsString();
                                register_reader.Read();  // end tag
                                register_reader.Read();
                                register_reader.ReadContentAsString();  // Imposed access mode
                                // The runs are shown in list order: a bold label, then its value,
                                // with newline runs between the lines.
                                var texts = new List<ClassifiedTextRun>();
                                texts.Add(new ClassifiedTextRun("comment", description));
                                texts.Add(new ClassifiedTextRun("comment", "\n"));
                                texts.Add(new ClassifiedTextRun("comment", "Name: ", ClassifiedTextRunStyle.Bold));
                                texts.Add(new ClassifiedTextRun("identifier", name));
                                texts.Add(new ClassifiedTextRun("comment", "\n"));
                                texts.Add(new ClassifiedTextRun("comment", "Visibility: ", ClassifiedTextRunStyle.Bold));
                                texts.Add(new ClassifiedTextRun("comment", visibility ?? ""));
                                texts.Add(new ClassifiedTextRun("comment", "\n"));
                                texts.Add(new ClassifiedTextRun("comment", "Type: ", ClassifiedTextRunStyle.Bold));
                                texts.Add(new ClassifiedTextRun("comment", sfncType));
                                texts.Add(new ClassifiedTextRun("comment", "\n"));
                                texts.Add(new ClassifiedTextRun("comment", "Category: ", ClassifiedTextRunStyle.Bold));
                                texts.Add(new ClassifiedTextRun("comment", category));
                                register_reader.Read();  // Next?
                                // Only Enumeration features read an entry list. Each EnumEntry
                                // adds an indented line with its Name attribute and, in
                                // parentheses, its first child's text; the fixed Reads then skip
                                // the rest of the entry. The newline before the label is added
                                // only when an entry follows, but the label itself is added even
                                // when there are no entries.
                                if (sfncType == "Enumeration")
                                {
                                    if (register_reader.Name == "EnumEntry")
                                    {
                                        texts.Add(new ClassifiedTextRun("comment", "\n"));
                                    }

                                    texts.Add(new ClassifiedTextRun("comment", "Enum Entries: ", ClassifiedTextRunStyle.Bold));
                                    while (register_reader.Name == "EnumEntry")
                                    {
                                        string enumName = register_reader["Name"];  // Get the attribute value
                                        texts.Add(new ClassifiedTextRun("comment", "\n"));
                                        // For example, an entry named Off whose text is Disabled
                                        // produces the line "   Off (Disabled)".
                                        texts.Add(new ClassifiedTextRun("string", "   " + enumName));
                                        register_reader.Read();  // Next
                                        register_reader.Read();  // Next
                                        string enumDescription = register_reader.ReadContentAsString();  // Get the text
                                        texts.Add(new ClassifiedTextRun("comment", " (" + enumDescription + ")"));
                                        register_reader.Read();
                                        register_reader.Read();
                                        register_reader.Read();
                                        register_reader.Read();  // Next
                                        register_reader.Read();
                                        register_reader.Read();
                                        register_reader.Read();  // Next
                                        register_reader.Read();
                                        register_reader.Read();  // end tag
                                        register_reader.ReadEndElement();
                                        register_reader.Read();  // To EnumEntry start tag or EnumerationEntryList end tag
                                    }
                                }

                                // Scans the remaining children up to the feature's end tag, and
                                // stops early on a node with no name, such as text. The first
                                // pSelected child adds the Selects label with an empty delimiter,
                                // and later ones use ", ", so two selected names A and B read
                                // "Selects: A, B".
                                string delimiter = "";
                                while (register_reader.Name.Length > 0 && register_reader.NodeType != XmlNodeType.EndElement)
                                {
                                    if (register_reader.Name == "pSelected")
                                    {
                                        if (delimiter.Length == 0)
                                        {
                                            texts.Add(new ClassifiedTextRun("comment", "\n"));
                                            texts.Add(new ClassifiedTextRun("comment", "Selects: ", ClassifiedTextRunStyle.Bold));
                                        }

                                        register_reader.Read();  // start tag
                                        texts.Add(new ClassifiedTextRun("comment", delimiter));
                                        texts.Add(new ClassifiedTextRun("identifier", register_reader.ReadContentAsString()));
                                        delimiter = ", ";
                                        register_reader.Read();  // end tag
                                    }
                                    else
                                    {
                                        register_reader.Read();  // start tag
                                        register_reader.Read();  // end tag
                                        // Any other child is passed as start tag, text and end
                                        // tag, which assumes it holds exactly one text node.
                                        register_reader.Read();  // next start tag or end feature tag
                                    }
                                }

                                var content = new ClassifiedTextElement(texts);
                                // A later feature with the same name replaces an earlier one, and
                                // a feature with no Name attribute is stored under the empty key.
                                FeatureNameToSfncTypeAndDescription[name ?? ""] = (sfncType, new ContainerElement(ContainerElementStyle.Wrapped, _featureNameCompletionItemIcon, content));
                                // Moves past the feature's end tag, onto the next feature or the
                                // category's end tag.
                                register_reader.Read();  // Start feature tag
                            }

                            // Moves past the category's end tag, onto the next category or the
                            // root's end tag.
                            register_reader.Read();  // Next category?
                        }
                    }
                }
            }
        }

        private ImageElement _featureNameCompletionItemIcon = new ImageElement(new ImageId(new Guid("ae27a6b0-e345-4288-96df-5eaf394ee369"), 2429), "Feature icon");
    }
}
