/*
 * Holds a bitmap font's glyph table and turns strings into quad meshes for Unity. BuildCharacters
 * fills a 256-entry table, indexed by byte value, from a text definition and a sheet texture, or
 * Deserialize restores the table from JSON, and the material getters build shader materials from
 * the sheet on first use. UpdateMeshData reads the text as UTF-8 bytes, applies inline ##RRGGBBAA
 * colour codes and maps multi-byte sequences to single table indices. It then gathers glyphs into
 * words, places and wraps them at spaces, tabs and newlines, and aligns each line and then the
 * whole block. BuildMesh copies that output into a Mesh, and pooled words and glyph copies are
 * freed at the end of each layout call.
 */
using UnityEngine;
using System.Collections.Generic;
using ValneZo.JSON;

public class BitmapFont : ScriptableObject, ISerializeJSON
{
    /// <summary>
    /// Byte values compared against the decoded text in UpdateMeshData; DOT indexes the glyph whose
    /// advance ClipString uses for the ellipsis.
    /// </summary>
    private const int TAB = 9;
    private const int SPACE = 32;
    private const int NEWLINE = 10;
    private const int DOT = 46;

    [SerializeField] private string _sheetPath = string.Empty;
    [SerializeField] private ValneZo.Font.FontType _type;
    [SerializeField] private int _lineHeight = 30;
    [SerializeField] private int _characterSpacing = 0;
    /// <summary>
    /// Glyph table indexed directly by byte value, so any index from 0 to 255, whether a raw text
    /// byte or a ConvertUTF8toLatin result, falls inside it; BuildCharacters replaces every entry
    /// before parsing.
    /// </summary>
    [SerializeField] private ValneZo.Font.Character[] _characters = new ValneZo.Font.Character[256];

    /// <summary>
    /// Created on first access by the getters below and released by DestroyMaterials;
    /// UpdateMaterial replaces only _material.
    /// </summary>
    private Material _material;
    private Material _tintedMaterial;

    /// <summary>
    /// Scratch objects for UpdateMeshData: each call takes words and glyph copies from these pools
    /// and frees them all before returning, so no pooled object outlives a call.
    /// </summary>
    private ObjectPool<ValneZo.Font.Word> _wordPool = new ObjectPool<ValneZo.Font.Word>();
    private ObjectPool<ValneZo.Font.Character> _characterPool = new ObjectPool<ValneZo.Font.Character>();
    /// <summary>
    /// Reused byte buffer filled by ByteUtility.ReadAllBytes in UpdateMeshData; only the returned
    /// length is read, since the buffer can be longer than the current text.
    /// </summary>
    private byte[] _tmpByteBuffer = new byte[ 0 ];

    public Material material
    {
        get
        {
            // Loads the sheet through Resources on first access; if the path does not resolve to a
            // Texture2D the cast yields null and the material is built with no texture.
            if( _material == null )
            {
                _material = BitmapFont.CreateMaterial( Resources.Load( _sheetPath, typeof( Texture2D ) ) as Texture2D, _type );
            }

            return _material;
        }
    }

    public Material tintedMaterial
    {
        get
        {
            if( _tintedMaterial == null )
            {
                // Built separately from the plain material, from the same sheet path but with the
                // tinted shader pair.
                _tintedMaterial = BitmapFont.CreateTintedMaterial( Resources.Load( _sheetPath, typeof( Texture2D ) ) as Texture2D, _type );
            }

            return _tintedMaterial;
        }
    }

    public ValneZo.Font.FontType type
    {
        get { return _type; }
        set { _type = value; }
    }

    public string sheetPath
    {
        get { return _sheetPath; }
        set { _sheetPath = value; }
    }

    public int lineHeight
    {
        get { return _lineHeight; }
    }

    public Dictionary<string, object> Serialize()
    {
        // Writes only type, metrics and the glyph table; the sheet path and materials are left
        // out, so a restored font gets its texture from UpdateMaterial or Create.
        return new Dictionary<string, object>
        {
            { "type", _type },
            { "lineHeight", _lineHeight },
            { "characterSpacing", _characterSpacing },
            { "characters", _characters }
        };
    }

    public void Deserialize( DictionaryReader reader )
    {
        // Missing keys fall back to AlphaOnly, zero line height and zero spacing; the glyph array
        // is replaced by whatever the reader holds, so its length follows the stored data rather
        // than the 256 set at construction.
        _type = reader.GetEnum<ValneZo.Font.FontType>( "type", ValneZo.Font.FontType.AlphaOnly );
        _lineHeight = reader.GetInt( "lineHeight", 0 );
        _characterSpacing = reader.GetInt( "characterSpacing", 0 );
        _characters = reader.GetSerializedArray<ValneZo.Font.Character>( "characters" ).ToArray();
    }

    public void UpdateMaterial( Texture2D texture )
    {
        // Replaces the plain material reference only; the tinted material is still built on demand
        // from sheetPath.
        _material = BitmapFont.CreateMaterial( texture, _type );
    }

    public static BitmapFont Create( Texture2D texture, DictionaryReader reader )
    {
        // Deserialize has to run before UpdateMaterial because CreateMaterial picks its shader
        // from the deserialized type.
        BitmapFont font = BitmapFont.CreateInstance<BitmapFont>();
        font.Deserialize( reader );
        font.UpdateMaterial( texture );
        return font;
    }

    public void DestroyMaterials()
    {
        // DestroyImmediate releases the materials at once, in edit mode as well; the fields are
        // nulled so the getters rebuild them on next access.
        if( _material != null )
        {
            Object.DestroyImmediate( _material );
            _material = null;
        }

        if( _tintedMaterial != null )
        {
            Object.DestroyImmediate( _tintedMaterial );
            _tintedMaterial = null;
        }
    }

    private static Material CreateMaterial( Texture2D texture, ValneZo.Font.FontType type )
    {
        // AlphaOnly fonts use the plain font shader and every other type uses the full colour
        // shader; Shader.Find returns null when the named shader is not available.
        Shader shader = type == ValneZo.Font.FontType.AlphaOnly ? Shader.Find( "UnityGameKits/Font/Font" ) : Shader.Find( "UnityGameKits/Font/Full Color" );

        Material material = new Material( shader );
        // In the editor outside play mode the material is hidden and not saved with the scene, so
        // meshes built in edit mode leave no material assets behind.
        if( Application.isEditor && !Application.isPlaying )
            material.hideFlags = HideFlags.HideAndDontSave;
        material.mainTexture = texture;
        material.name = "FONTMAT";
        return material;
    }

    private static Material CreateTintedMaterial( Texture2D texture, ValneZo.Font.FontType type )
    {
        // Differs from CreateMaterial only in the shader pair and the material name.
        Shader shader = type == ValneZo.Font.FontType.AlphaOnly ? Shader.Find( "UnityGameKits/Font/Tinted Font" ) : Shader.Find( "UnityGameKits/Font/FullColorTinted" );

        Material material = new Material( shader );
        if( Application.isEditor && !Application.isPlaying )
            material.hideFlags = HideFlags.HideAndDontSave;
        material.mainTexture = texture;
        material.name = "TINT_FONTMAT";
        return material;
    }

    /// <summary>
    /// Rebuilds the glyph table from a text definition: each line is split on whitespace, lines
    /// whose first token is char are parsed as glyphs and any other line is scanned for lineHeight.
    /// Texture coordinates are then derived from each glyph's pixel rectangle and the sheet size.
    /// </summary>
    public void BuildCharacters( string __definition, Texture2D __sheet )
    {
        // Every entry is reset first, so ids not listed in the definition end up as zero-sized
        // glyphs with zero advance.
        for( int i = 0; i < _characters.Length; i++ )
        {
            _characters[ i ] = new ValneZo.Font.Character();
        }

        // Splitting on both CR and LF and removing empty entries handles either line ending and
        // skips blank lines.
        string[] __lines = __definition.Split( new char[]{ '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries );

        for( int l = 0; l < __lines.Length; l++ )
        {
            // An empty separator array makes Split break on whitespace; each token is expected as
            // key=value.
            var __lineParts = __lines[ l ].Trim().Split( new char[ 0 ] );
            if( __lineParts.Length > 0 )
            {
                string __lineType = __lineParts[ 0 ].Trim();
                if( __lineType == "char" )
                {
                    BuildCharacter( __lineParts );
                }
                else
                {
                    ParseGeneralInfo( __lineParts );
                }
            }
        }

        float __width = __sheet.width;
        float __height = __sheet.height;

        // Texture coordinates are computed for all 256 entries, unused zero-sized ones included.
        for( int i = 0; i < _characters.Length; i++ )
        {
            ValneZo.Font.Character __character = _characters[ i ];
            __character.u = __character.x / __width;
            // The definition measures y from the top of the sheet while v runs from the bottom, so
            // the rectangle is flipped. Example: sheet height 256, glyph y 10, height 20 gives y =
            // 245, then v row 245 - 20 + 1 = 226, so v = 226/256 and the glyph spans rows 226 to
            // 245.
            int y = __sheet.height - 1 - __character.y;
            int v = y - __character.height + 1; // Got to add one here to get dat height! :D
            __character.v = v / ( float ) __height;

            // Width and height are divided by the float sheet size, so uvWidth and uvHeight are
            // fractions of the texture.
            __character.uvWidth = __character.width / __width;
            __character.uvHeight = __character.height / __height;
        }
    }

    /// <summary>
    /// Reads only lineHeight from a non-glyph line and ignores other keys; a value that fails to
    /// parse sets _lineHeight to zero, because int.TryParse writes zero on failure.
    /// </summary>
    private void ParseGeneralInfo( string[] __lineParts )
    {
        for( int p = 0; p < __lineParts.Length; p++ )
        {
            string[] __partParts = __lineParts[ p ].Split( new char[]{ '=' } );
            if( __partParts.Length == 2 )
            {
                string __paramName = __partParts[ 0 ].Trim();
                string __value = __partParts[ 1 ].Trim();

                switch( __paramName )
                {
                    case "lineHeight":
                        int.TryParse( __value, out _lineHeight );
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Fills one glyph from key=value tokens; id selects the table entry, so it has to come before
    /// the position and size keys on the line. Tokens without exactly one '=' are skipped, the
    /// leading char token among them, and a non-numeric id ends parsing of the line.
    /// </summary>
    private void BuildCharacter( string[] __characterInfo )
    {
        ValneZo.Font.Character __current = null;

        for( int p = 0; p < __characterInfo.Length; p++ )
        {
            string[] __partParts = __characterInfo[ p ].Split( new char[]{ '=' } );
            if( __partParts.Length == 2 )
            {
                string __paramName = __partParts[ 0 ].Trim();
                string __value = __partParts[ 1 ].Trim();

                switch( __paramName )
                {
                    case "id":
                        int id;
                        if( int.TryParse( __value, out id ) )
                        {
                            if( id < 0 || id >= _characters.Length )
                            {
                                Debug.LogWarning( "Found out of bounds character id: " + id );
                                // The rest of this line is skipped; the out-of-range id is
                                // not stored.
                                return;
                            }
                            __current = _characters[ id ];
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case "x":
                        // Each field is read with int.TryParse, so a malformed value stores zero
                        // instead of throwing.
                        int.TryParse( __value, out __current.x );
                        break;
                    case "y":
                        int.TryParse( __value, out __current.y );
                        break;
                    case "width":
                        int.TryParse( __value, out __current.width );
                        break;
                    case "height":
                        int.TryParse( __value, out __current.height );
                        break;
                    case "xoffset":
                        int.TryParse( __value, out __current.offsetX );
                        break;
                    case "yoffset":
                        int.TryParse( __value, out __current.offsetY );
                        break;
                    case "xadvance":
                        int.TryParse( __value, out __current.advanceX );
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Static scratch copy of the sequence being decoded, used for the three-byte comparisons.
    /// </summary>
    private static byte[] _tmpUTF8Bytes = new byte[ 16 ];

    /// <summary>
    /// Maps a UTF-8 multi-byte sequence starting at __offset to one byte used as a glyph index. The
    /// sequence length is the count of leading one bits in the lead byte, and __offset is left on
    /// the sequence's last byte so the caller's loop increment steps past it. Example: a two-byte
    /// sequence at offset 5 leaves __offset at 6, and the loop continues at 7. Every failure and
    /// every unlisted sequence yields SPACE.
    /// </summary>
    private static byte ConvertUTF8toLatin( byte[] __bytes, ref int __offset )
    {
        byte __byte = __bytes[ __offset ];

        int __bytesRequired = 0;
        for( int i = 7; i >= 0; i-- )
        {
            if( ( __byte & ( 1 << i ) ) != 0 )
            {
                __bytesRequired++;
            }
            else
            {
                break;
            }
        }

        // Fewer than two leading ones means a continuation byte or a plain ASCII byte, neither of
        // which can start a multi-byte sequence.
        if( __bytesRequired < 2 )
        {
            Debug.LogError( "Malformed UTF8 character - expected at least 2 bytes: " + __byte + " Requires " + __bytesRequired + " bytes" );

            return SPACE;
        }

        int __finalCharBytes = __bytesRequired - 1;
        // The sequence's last byte has to lie inside the array; a truncated sequence at the end of
        // the text becomes a space and __offset is left where it was.
        if( __offset + __finalCharBytes >= __bytes.Length )
        {
            Debug.LogError( "Malformed UTF8 character stream: " + __byte + " Requires " + __bytesRequired + " bytes Actual byte count: " + __bytes.Length );

            return SPACE;
        }

        int __charOffset = __offset;
        __offset += __finalCharBytes;

        for( int i = 0; i < __bytesRequired; i++ )
        {
            _tmpUTF8Bytes[ i ] = __bytes[ __charOffset + i ];
        }

        // Only the listed two- and three-byte sequences are mapped; a match returns at once and
        // anything else falls through to the warning below.
        if( __byte == 195 && __bytesRequired == 2 )
        {
            switch( __bytes[ __charOffset + 1 ] )
            {
                case 134: // Æ
                    return 198;
                case 166: // æ
                    return 230;
                case 152: // Ø
                    return 216;
                case 184: // ø
                    return 248;
                case 133: // Å
                    return 197;
                case 165: // å
                    return 229;
                case 137: // É
                    return 201;
                case 169: // é
                    return 233;
                case 136: // È
                    return 200;
                case 168: // è
                    return 232;
            }
        }
        else if( __byte == 194 && __bytesRequired == 2 )
        {
            switch( __bytes[ __charOffset + 1 ] )
            {
                case 171:
                    return 171; // «
                case 187:
                    return 187; // »
            }
        }
        else if( __bytesRequired == 3 )
        {
            if( _tmpUTF8Bytes[ 0 ] == 226 && _tmpUTF8Bytes[ 1 ] == 128 && _tmpUTF8Bytes[ 2 ] == 153 )
            {
                return 39; // ’
            }
            else if( _tmpUTF8Bytes[ 0 ] == 226 && _tmpUTF8Bytes[ 1 ] == 128 && _tmpUTF8Bytes[ 2 ] == 156 )
            {
                return 34; // “
            }
            else if( _tmpUTF8Bytes[ 0 ] == 226 && _tmpUTF8Bytes[ 1 ] == 128 && _tmpUTF8Bytes[ 2 ] == 157 )
            {
                return 34; // ”
            }
        }

        // The warning reports the lead byte, the already advanced offset and every byte of the
        // sequence before a space is substituted.
        System.Text.StringBuilder __builder = new System.Text.StringBuilder();
        __builder.Append( "Unhandled UTF8 character: [" );
        __builder.Append( __byte );
        __builder.Append( "]: " );
        __builder.Append( __bytes[ __charOffset ] );
        __builder.Append( " offset: " );
        __builder.Append( __offset );
        __builder.Append( " char bytes: " );
        __builder.Append( __bytesRequired );
        __builder.Append( " values: " );

        for( int i = 0; i < __bytesRequired; i++ )
        {
            if( i > 0 )
            {
                __builder.Append( ',' );
            }
            __builder.Append( __bytes[ __charOffset + i ] );
        }
        Debug.LogWarning( __builder.ToString() );

        // Default to space symbol
        return SPACE;
    }

    /// <summary>
    /// Parses an inline colour code ##RRGGBBAA at __offset into __color and returns the byte after
    /// it, moving __offset onto that byte; without a code it returns the current byte and leaves
    /// both unchanged.
    /// </summary>
    private static byte UpdateColorCode( byte[] __bytes, ref int __offset, ref Color __color )
    {
        // The ten code bytes plus the byte after them are needed, so a code within the last ten
        // bytes of the text is left as ordinary characters.
        if( __offset + NEWLINE >= __bytes.Length )
        {
            return __bytes[ __offset ];
        }

        // Code is ##RRGGBBAA
        // Color chars are hex digits, 0-9 and A-F

        if( __bytes[ __offset ] == '#' && __bytes[ __offset + 1 ] == '#' )
        {
            // From here the eight digits sit at __offset + 1 through __offset + 8.
            __offset++;

            int r1 = __bytes[ __offset + 1 ] - 65, r2 = __bytes[ __offset + 2 ] - 65,
                g1 = __bytes[ __offset + 3 ] - 65, g2 = __bytes[ __offset + 4 ] - 65;

            int b1 = __bytes[ __offset + 5 ] - 65, b2 = __bytes[ __offset + 6 ] - 65,
                a1 = __bytes[ __offset + 7 ] - 65, a2 = __bytes[ __offset + 8 ] - 65;

            // Each digit is taken relative to 'A' (65): '0' to '9' give -17 to -8 and become 0 to
            // 9 by adding 17, while 'A' to 'F' give 0 to 5 and become 10 to 15 by adding 10, so
            // digits are expected in upper case. Example: 'F','F' gives 15 * 16 + 15 = 255, a
            // channel value of 1.
            r1 = ( r1 < 0 ) ? r1 + 17 : r1 + 10; if( r2 < 0 ) r2 = r2 + 17; else r2 += 10;
            g1 = ( g1 < 0 ) ? g1 + 17 : g1 + 10; if( g2 < 0 ) g2 = g2 + 17; else g2 += 10;

            b1 = ( b1 < 0 ) ? b1 + 17 : b1 + 10; if( b2 < 0 ) b2 = b2 + 17; else b2 += 10;
            a1 = ( a1 < 0 ) ? a1 + 17 : a1 + 10; if( a2 < 0 ) a2 = a2 + 17; else a2 += 10;

            __color.r = ( ( r1 * 16 ) + r2 ) / 255f;
            __color.g = ( ( g1 * 16 ) + g2 ) / 255f;
            __color.b = ( ( b1 * 16 ) + b2 ) / 255f;
            __color.a = ( ( a1 * 16 ) + a2 ) / 255f;

            // Moves from the second '#' past the eight digits onto the byte after the code, which
            // is returned as the current character.
            __offset += 9;
        }

        return __bytes[ __offset ];
    }

    /// <summary>
    /// Shortens text wider than __maxWidth, measured in unscaled glyph advances, and appends three
    /// dots; text that fits is returned unchanged. Colour codes and multi-byte sequences are
    /// decoded as in UpdateMeshData, so both measure the same glyphs.
    /// </summary>
    public string ClipString( string __text, float __maxWidth )
    {
        byte[] __bytes = ByteUtility.ReadAllBytes( __text );
        int __length = __bytes.Length;
        int __currentX = 0;

        Color __currentColor = Color.white;
        // Room kept for the ellipsis is three times this advance.
        float __dotWidth = _characters[ DOT ].advanceX;
        int __latestWordEnd = 0;

        for( int i = 0; i < __length; i++ )
        {
            byte __char = __bytes[ i ];
            __char = UpdateColorCode( __bytes, ref i, ref __currentColor );

            if( __char > 127 )
            {
                // UTF-8 multi byte code
                __char = ConvertUTF8toLatin( __bytes, ref i );
            }

            ValneZo.Font.Character __bitmapCharacter = _characters[ __char ];
            __currentX += __bitmapCharacter.advanceX;

            // Remembers the last byte position at which the text so far plus three dots still
            // fits, which becomes the cut point. Example: maxWidth 100 and dot advance 5 keep
            // moving the cut point while the pen is at 85 or less.
            if( __currentX + __dotWidth * 3 <= __maxWidth )
            {
                __latestWordEnd = i;
            }

            if( __currentX > __maxWidth )
            {
                // The cut uses that byte position, so the kept prefix ends where the last fitting
                // glyph was measured, not necessarily at a space.
                string __result = ByteUtility.GetString( __bytes, 0, __latestWordEnd ) + "...";
                return __result;
            }
        }
        return __text;
    }

    /// <summary>
    /// Overload that writes width and height straight into the fields of __meshSize.
    /// </summary>
    public void UpdateMeshData( ListOrArray<Vector3> __vertices,
                              ListOrArray<Color> __colors,
                              ListOrArray<int> __triangles,
                              ListOrArray<Vector2> __uvs,
                              string __text,
                              bool __monospace,
                              int __characterSpacing,
                              int __lineSpacing,
                              int __lineWidth,
                              ValneZo.HorizontalAlignment __horizontalAlignment,
                              ValneZo.VerticalAlignment __verticalAlignment,
                              bool __autoLineBreak,
                              float __height,
                              bool __clipLine,
                              Color __defaultColor,
                              float __meshScale,
                              out Vector2 __meshSize )
    {
        __meshSize = Vector2.zero;

        UpdateMeshData( __vertices, __colors, __triangles, __uvs, __text, __monospace,
                        __characterSpacing, __lineSpacing, __lineWidth,
                        __horizontalAlignment, __verticalAlignment, __autoLineBreak, __height, __clipLine, __defaultColor, __meshScale,
                        out __meshSize.x, out __meshSize.y );
    }

    /// <summary>
    /// Fills the buffers with one quad per visible glyph of __text. Glyphs gather into the current
    /// word until a space, tab or newline, then the word is placed at the pen, first moving to a
    /// new line if auto line break is on and it would pass __lineWidth. Each finished line is
    /// shifted by AlignLine, then all vertices are moved for vertical alignment and scaled by
    /// __meshScale. Layout runs in unscaled font pixels; the out sizes are scaled.
    /// </summary>
    public void UpdateMeshData( ListOrArray<Vector3> __vertices,
                              ListOrArray<Color> __colors,
                              ListOrArray<int> __triangles,
                              ListOrArray<Vector2> __uvs,
                              string __text,
                              bool __monospace,
                              int __characterSpacing,
                              int __lineSpacing,
                              int __lineWidth,
                              ValneZo.HorizontalAlignment __horizontalAlignment,
                              ValneZo.VerticalAlignment __verticalAlignment,
                              bool __autoLineBreak,
                              float __height,
                              bool __clipLine,
                              Color __defaultColor,
                              float __meshScale,
                              out float __stringWidth,
                              out float __stringHeight )
    {
        __stringHeight = 0;
        __stringWidth = 0;

        if( __clipLine )
        {
            // Clipping runs on the string before byte conversion, against the unscaled line width.
            __text = ClipString( __text, __lineWidth );
        }

        int __length = ByteUtility.ReadAllBytes( __text, ref _tmpByteBuffer );
        byte[] __bytes = _tmpByteBuffer;

        int __currentX = 0;
        int __currentY = 0;
        // Line spacing arrives in scaled units and is turned back into font pixels. Example:
        // lineHeight 30, lineSpacing 10, meshScale 0.5 gives 30 + 20 = 50.
        int __realLineHeight = _lineHeight + Mathf.RoundToInt( __lineSpacing / __meshScale );

        Color __currentColor = __defaultColor;
        // Index of the first vertex of the current line; AlignLine shifts only vertices from here
        // on.
        int __currentVertexOffset = 0;
        int __currentLineWidth = 0;
        // Counts quad vertices written in this call; InsertWord stops adding glyphs once four more
        // would exceed the vertex capacity.
        int __bufferOffset = 0;

        __vertices.Clear();
        __colors.Clear();
        __uvs.Clear();

        // Triangles may be null, in which case InsertWord writes no indices.
        if( __triangles != null )
        {
            __triangles.Clear();
        }

        if( _wordPool != null )
        {
            ValneZo.Font.Word __currentWord = _wordPool.Get();
            __currentWord.Reset();

            // Example: spacing 4 at scale 0.5 becomes 8 font pixels, then the font's own spacing
            // is added.
            __characterSpacing = Mathf.RoundToInt( __characterSpacing / __meshScale ); // Get back to the characters real width
            __characterSpacing += _characterSpacing; // Add character spacing

            for( int i = 0; i < __length; i++ )
            {
                byte __char = __bytes[ i ];
                __char = UpdateColorCode( __bytes, ref i, ref __currentColor );

                if( __char > 127 )
                {
                    // UTF-8 multi byte code
                    __char = ConvertUTF8toLatin( __bytes, ref i );
                }

                // A pooled copy is used so the spacing changes below go to the pooled object
                // rather than to the entry in _characters.
                ValneZo.Font.Character __bitmapCharacter = _characterPool.Get();
                __bitmapCharacter.Copy( _characters[ __char ] );

                if( __monospace )
                {
                    // Monospace replaces the advance with the spacing and centres the glyph in
                    // that cell. Example: spacing 20, glyph width 12 gives offsetX 4.
                    __bitmapCharacter.advanceX = __characterSpacing;
                    __bitmapCharacter.offsetX = ( __characterSpacing - __bitmapCharacter.width ) / 2;
                }
                else
                {
                    __bitmapCharacter.advanceX += __characterSpacing;
                }

                // Tab and space end the current word and are not drawn; only their advance moves
                // the pen, and a tab advances by its own table entry.
                if( __char == TAB || __char == SPACE )
                {
                    // Tab or space. Commit previous chars as a word

                    if( __currentWord.width > 0 )
                    {
                        // Example: lineWidth 100, pen at 80, word width 30 gives 110 > 100, so the
                        // previous line is aligned and the word starts at x 0 one line lower.
                        if( __autoLineBreak && __currentWord.width + __currentX > __lineWidth )
                        {
                            // New line!
                            AlignLine( __horizontalAlignment, __currentLineWidth, __lineWidth, __vertices, __currentVertexOffset );
                            __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );

                            __currentVertexOffset = __vertices.Count;
                            __currentX = 0;
                            __currentY -= __realLineHeight;

                            // With a non-zero __height, layout stops once a wrap would move the
                            // pen past that height; the pending word is dropped and the rest of
                            // the text is skipped. This limit is checked only on wraps triggered
                            // by a space or tab.
                            if( __height != 0 && -__currentY > __height )
                            {
                                __currentWord.Reset();
                                break;
                            }
                        }

                        // Insert this word
                        __currentX += InsertWord( __currentWord, __vertices, __colors, __uvs, __triangles,
                                                  __currentX, __currentY, ( __autoLineBreak ) ? __lineWidth : int.MaxValue, ref __bufferOffset );
                        // Line width leaves out trailing spaces, because it is recorded right
                        // after the word and before the space advance.
                        __currentLineWidth = __currentX;
                        __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );
                    }

                    // Add space
                    __currentX += __bitmapCharacter.advanceX;
                }
                else if( __char == NEWLINE )
                { // Close single line
                    // The pending word is placed before the line ends, with the same wrap check as
                    // for spaces.
                    if( __currentWord.width > 0 )
                    {
                        if( __autoLineBreak && __currentWord.width + __currentX > __lineWidth )
                        {
                            AlignLine( __horizontalAlignment, __currentLineWidth, __lineWidth, __vertices, __currentVertexOffset );
                            __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );

                            __currentVertexOffset = __vertices.Count;
                            __currentX = 0;
                            __currentY -= __realLineHeight;
                        }

                        __currentLineWidth = __currentX +
                            InsertWord( __currentWord, __vertices, __colors, __uvs, __triangles,
                                                          __currentX, __currentY, ( __autoLineBreak ) ? __lineWidth : int.MaxValue, ref __bufferOffset );
                        __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );
                    }

                    // A newline aligns the current line, including words placed before a trailing
                    // space.
                    AlignLine( __horizontalAlignment, __currentLineWidth, __lineWidth, __vertices, __currentVertexOffset );

                    // Forced to new line!
                    __currentVertexOffset = __vertices.Count;
                    // A newline always starts a new line, so consecutive newlines leave blank
                    // lines of __realLineHeight each.
                    __currentLineWidth = 0;
                    __currentX = 0;
                    __currentY -= __realLineHeight;
                }
                else
                {
                    // Add character to current word
                    __currentWord.Add( __bitmapCharacter, __currentColor );
                }
            }

            // Text not ending in a separator leaves a word pending, which is placed here with the
            // same wrap rule.
            if( __currentWord.width > 0 )
            {
                if( __autoLineBreak && __currentWord.width + __currentX > __lineWidth )
                {
                    // Word overflowing, commit last line and add word to new one
                    AlignLine( __horizontalAlignment, __currentLineWidth, __lineWidth, __vertices, __currentVertexOffset );
                    __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );

                    __currentVertexOffset = __vertices.Count;
                    __currentX = 0;
                    __currentY -= __realLineHeight;
                }

                // Insert line
                __currentLineWidth = __currentX +
                    InsertWord( __currentWord, __vertices, __colors, __uvs, __triangles,
                                                  __currentX, __currentY, ( __autoLineBreak ) ? __lineWidth : int.MaxValue, ref __bufferOffset );
                __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );
            }

            // Align last line
            if( __currentVertexOffset < __vertices.Count )
            {
                // Skipped when the text ended with a newline, since that line was aligned already
                // and no vertices followed it.
                AlignLine( __horizontalAlignment, __currentLineWidth, __lineWidth, __vertices, __currentVertexOffset );
                __stringWidth = Mathf.Max( __stringWidth, __currentLineWidth );
            }

            // Cleanup :O
            _wordPool.FreeAll();
            // Freeing both pools returns every word and glyph copy taken during this call.
            _characterPool.FreeAll();
        }
        else
        {
            // With no pool nothing is laid out, but vertical alignment and the buffer reset below
            // still run on the cleared buffers.
            Debug.LogWarning( "word pool is null" );
        }

        // Align vertically
        float __totalHeight = -( __currentY - _lineHeight );
        float __verticalOffset = 0;
        switch( __verticalAlignment )
        {
            case ValneZo.VerticalAlignment.Bottom:
                __verticalOffset = __totalHeight;
                break;
            case ValneZo.VerticalAlignment.Center:
                __verticalOffset = __totalHeight / 2;
                break;
            case ValneZo.VerticalAlignment.Top:
                __verticalOffset = 0;
                break;
        }

        // Snapped with a step of 1 before scaling.
        __verticalOffset = Support.Snap( __verticalOffset, 1 );
        __stringWidth = __stringWidth * __meshScale;
        __stringHeight = __totalHeight * __meshScale;

        for( int i = 0; i < __vertices.Length; i++ )
        {
            // The vertical offset is added in font pixels, then the position is multiplied by
            // __meshScale, so the offset scales with the mesh.
            __vertices.ReplaceIndex( __vertices[ i ] + ( Vector3.up * ( __verticalOffset ) ), i );
            __vertices.ReplaceIndex( __vertices[ i ] * __meshScale, i );
        }

        // Empty the rest of the vertices
        for( int i = __vertices.Length; i < __vertices.BufferSize; i++ )
        {
            // Slots past the vertices written for this text, up to BufferSize, are set to zero so
            // earlier positions held in them do not remain.
            __vertices.ReplaceIndex( Vector3.zero, i );
        }
    }

    /// <summary>
    /// Clears or creates the mesh, lays the text out into new list-backed buffers and copies them
    /// into the mesh.
    /// </summary>
    public Mesh BuildMesh( Mesh __sourceMesh,
                           string __text,
                           bool __monospace,
                           int __characterSpacing,
                           int __lineSpacing,
                           int __lineWidth,
                           ValneZo.HorizontalAlignment __horizontalAlignment,
                           ValneZo.VerticalAlignment __verticalAlignment,
                           bool __autoLineBreak,
                           float __height,
                           bool __clipLine,
                           Color __defaultColor,
                           float __meshScale,
                           out float __stringWidth,
                           out float __stringHeight )
    {
        if( __sourceMesh != null )
        {
            // Clearing first lets the new vertex count differ from the old one without the old
            // triangle indices referring to vertices that no longer exist.
            __sourceMesh.Clear();
        }
        else
        {
            __sourceMesh = ValneZo.MeshUtility.CreateMesh( "BitmapFont " + __text );
        }

        var __vertices = new ListOrArray<Vector3>( new List<Vector3>() );
        var __colors = new ListOrArray<Color>( new List<Color>() );
        var __triangles = new ListOrArray<int>( new List<int>() );
        var __uvs = new ListOrArray<Vector2>( new List<Vector2>() );
        this.UpdateMeshData( __vertices, __colors, __triangles, __uvs, __text, __monospace,
                             __characterSpacing, __lineSpacing, __lineWidth,
                             __horizontalAlignment, __verticalAlignment, __autoLineBreak, __height, __clipLine, __defaultColor, __meshScale,
                             out __stringWidth, out __stringHeight );

        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex array.
        __sourceMesh.vertices = __vertices.BufferToArray();
        __sourceMesh.uv = __uvs.BufferToArray();
        __sourceMesh.colors = __colors.BufferToArray();
        __sourceMesh.triangles = __triangles.BufferToArray();
        // Bounds are recomputed from the new vertices so culling matches the text.
        __sourceMesh.RecalculateBounds();
        __sourceMesh.name = "BitmapFont " + __text;

        return __sourceMesh;
    }

    public Mesh BuildMesh( Mesh __sourceMesh,
                           string __text,
                           bool __monospace,
                           int __characterSpacing,
                           int __lineSpacing,
                           int __lineWidth,
                           ValneZo.HorizontalAlignment __horizontalAlignment,
                           ValneZo.VerticalAlignment __verticalAlignment,
                           bool __autoLineBreak,
                           float __height,
                           bool __clipLine,
                           Color __defaultColor,
                           float __meshScale,
                           out Vector2 __meshSize )
    {
        __meshSize = Vector2.zero;
        return this.BuildMesh( __sourceMesh, __text, __monospace, __characterSpacing, __lineSpacing, __lineWidth,
                                __horizontalAlignment, __verticalAlignment, __autoLineBreak, __height, __clipLine, __defaultColor, __meshScale,
                                out __meshSize.x, out __meshSize.y );
    }

    /// <summary>
    /// Shifts every vertex from __vertexOffset to the end by an amount set by the alignment and the
    /// line's width; Left leaves them in place. Center uses integer division, so a 25-wide line
    /// moves by -12. Lines are laid out from x = 0, so the origin ends up at the line's left edge,
    /// middle or right edge.
    /// </summary>
    private static void AlignLine( ValneZo.HorizontalAlignment __alignment, int __lineWidth, int __maxLineWidth, ListOrArray<Vector3> __vertices, int __vertexOffset )
    {
        int x = 0;

        switch( __alignment )
        {
            case ValneZo.HorizontalAlignment.Left:
                x = 0;
                break;
            case ValneZo.HorizontalAlignment.Center:
                x = -__lineWidth / 2;
                break;
            case ValneZo.HorizontalAlignment.Right:
                x = -__lineWidth;
                break;
        }

        for( int i = __vertexOffset; i < __vertices.Length; i++ )
        {
            Vector3 pos = __vertices[ i ];
            pos.x += x;
            __vertices.ReplaceIndex( pos, i );
        }
    }

    /// <summary>
    /// Adds one quad per glyph of the word at the pen, then resets the word and returns its width
    /// for the caller to advance the pen. The full width is returned even when glyphs were skipped
    /// for lack of vertex capacity.
    /// </summary>
    private static int InsertWord( ValneZo.Font.Word __word,
                                   ListOrArray<Vector3> __vertices,
                                   ListOrArray<Color> __colors,
                                   ListOrArray<Vector2> __uvs,
                                   ListOrArray<int> __triangles,
                                   int __currentX, int __currentY, int __lineWidth, ref int __bufferOffset )
    {
        if( __word.width == 0 ) return 0;

        for( int c = 0; c < __word.characters.Count; c++ )
        {
            if( __bufferOffset + 4 > __vertices.Capacity )
            {
                break;
            }

            var __formattedChar = __word.characters[ c ];
            ValneZo.Font.Character __bitmapCharacter = __formattedChar.character;
            Color __wordColors = __formattedChar.color;

            // offsetX moves the glyph right of the pen; y runs downwards from the line top, so
            // offsetY and height are subtracted.
            float x = __bitmapCharacter.offsetX + __currentX;
            float xEnd = x + __bitmapCharacter.width;
            float y = __currentY - __bitmapCharacter.offsetY;
            float yEnd = y - __bitmapCharacter.height;

            int startIndex = __vertices.Count;

            // Corners go bottom-left, top-left, top-right, bottom-right; the UVs and the two
            // triangles below follow the same order.
            __vertices.AddToList( new Vector3( x, yEnd, 0 ) );
            __vertices.AddToList( new Vector3( x, y, 0 ) );
            __vertices.AddToList( new Vector3( xEnd, y, 0 ) );
            __vertices.AddToList( new Vector3( xEnd, yEnd, 0 ) );

            float u = __bitmapCharacter.u;
            float uEnd = __bitmapCharacter.u + __bitmapCharacter.uvWidth;
            float v = __bitmapCharacter.v;
            float vEnd = __bitmapCharacter.v + __bitmapCharacter.uvHeight;

            __uvs.AddToList( new Vector2( u, v ) );
            __uvs.AddToList( new Vector2( u, vEnd ) );
            __uvs.AddToList( new Vector2( uEnd, vEnd ) );
            __uvs.AddToList( new Vector2( uEnd, v ) );

            __colors.AddToList( __wordColors );
            __colors.AddToList( __wordColors );
            __colors.AddToList( __wordColors );
            __colors.AddToList( __wordColors );

            if( __triangles != null )
            {
                // Triangles 0-1-2 and 2-3-0 cover the quad, wound clockwise with x right and y up,
                // which Unity treats as front-facing.
                __triangles.AddToList( startIndex );
                __triangles.AddToList( startIndex + 1 );
                __triangles.AddToList( startIndex + 2 );
                __triangles.AddToList( startIndex + 2 );
                __triangles.AddToList( startIndex + 3 );
                __triangles.AddToList( startIndex );
            }

            // The pen moves by each glyph's advance, not by its drawn width.
            __currentX += __bitmapCharacter.advanceX;
            __bufferOffset += 4;
        }
        int __wordWidth = __word.width;
        __word.Reset();

        return __wordWidth;
    }
}
