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
			string tmp = reader.ReadLine( );
			while( tmp != null )
			{
				string[] tmp2 = tmp.Split( "|".ToCharArray( ) );
				// A line without '|', even an empty one, is skipped; a repeated key keeps the later
				// text; text after a second '|' is dropped.
				if( tmp2.Length > 1 )
					localeDictionary[ i ][ tmp2[ 0 ] ] = tmp2[ 1 ];
				tmp = reader.ReadLine( );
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
