/*
 * Builds an Instrument for every child of the XML root from its id, optional name and ruInfo text,
 * and its x, y and z position.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

public class XmlParser
{
    public List<Instrument> Instruments { get; private set; }

    public XmlParser(XDocument xDoc)
    {
        Instruments = new List<Instrument>();
        
        foreach(XElement el in xDoc.Root.Elements())
        {

            // The id attribute is required, since a missing one makes .Value throw; the name falls
            // back to the id when absent.
            string instrumentId = el.Attribute("id").Value;
			string instrumentName = instrumentId;

			if( el.Attribute( "name" ) != null )
			{
				instrumentName = el.Attribute("name").Value;
			}
			// A missing ruInfo element gives empty info text.
			XElement ru_info = el.Element("ruInfo");
			string rusInfoValue = string.Empty;

			if ( ru_info != null)
			{
				rusInfoValue = ru_info.Value;
			}

			// The x, y and z attributes are also required; a zero value is not parsed a second
			// time and leaves the default 0.
			float positionX = 0f;
			// The XML writes numbers with a dot, whatever the machine's culture.
			if ( float.Parse( el.Attribute( "x" ).Value, CultureInfo.InvariantCulture) != 0)
			{
				positionX = float.Parse ( el.Attribute ( "x" ).Value, CultureInfo.InvariantCulture );
			}
			float positionY = 0f;
			if ( float.Parse( el.Attribute( "y" ).Value, CultureInfo.InvariantCulture) != 0)
			{
				positionY = float.Parse ( el.Attribute( "y" ).Value, CultureInfo.InvariantCulture );
			}
			float positionZ = 0f;
			if ( float.Parse( el.Attribute( "z" ).Value, CultureInfo.InvariantCulture) != 0)
			{
				positionZ = float.Parse ( el.Attribute( "z" ).Value, CultureInfo.InvariantCulture  );
			}
			
			// Name and info are both stored as Russian text.
			var instrument = new Instrument(instrumentId, new MutliLangText().AddString(LanguageType.Russian, instrumentName), new MutliLangText().AddString(LanguageType.Russian, rusInfoValue),
				positionX, positionY, positionZ);
			// Instruments are added to this parse's list and to DataManager.ListInstruments.
			Instruments.Add(instrument);
			DataManager.ListInstruments.Add(instrument);
		}
	}
}
