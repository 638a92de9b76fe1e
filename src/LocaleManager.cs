using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LocaleManager : MonoBehaviour
{
	[SerializeField]
	List<TextAsset> localeFiles = new List<TextAsset>( );

	List<Dictionary<string,string>> localeDictionary = new List<Dictionary<string, string>>( );

	// Use this for initialization
	public void Awake( )
	{
		for( int i = 0; i < localeFiles.Count; ++i )
		{
			// Dictionary i holds the entries of localeFiles[i].
			localeDictionary.Add( new Dictionary<string, string>( ) );
			StringReader reader = new StringReader( localeFiles[ i ].text );
			string line = reader.ReadLine( );
			while( line != null )
			{
				string[] fields = line.Split( "|".ToCharArray( ) );
				// A line without '|', even an empty one, is skipped; a repeated key keeps the later
				// text; text after a second '|' is dropped.
				if( fields.Length > 1 )
					localeDictionary[ i ][ fields[ 0 ] ] = fields[ 1 ];
				line = reader.ReadLine( );
			}
		}
	}

	void OnApplicationPause( )
	{

	}

	void OnApplicationQuit( )
	{

	}

}
