namespace ghgl
{
    // do not reorder the enum elements
    internal enum SamplerTextureUnit
    {
        /// <summary>
        /// Units 1 to 3 are shared with the Rhino viewport, so custom samplers start from
        /// BaseSampler.
        /// </summary>
        InitialColorBuffer = 1,
        InitialDepthBuffer = 2,
        SelfPrevDepthBuffer = 3,
        BaseSampler = 4,

        /* Attention: Do not use any texture unit with an enum value lower than 4 besides
         * the 'reserved' ones which are noted in the list above.
         * Using lower units e.g. 0, 1, 2, or 3 will clobber other textures shared with Rhino
         * resulting in corrupt rendering of the current 3d scene.
         * The value seems to be irrelevant anyway as when rendering to window texture unit 0
         * is multiplexed to texture unit 4.
         * See also https://en.wikipedia.org/wiki/Texture_mapping_unit and
         * https://learnopengl.com/Getting-started/Textures on texture units.
         */
    }
    internal enum ShaderType
    {
        /// <summary>
        /// Values are used as indices, so the order has to stay fixed.
        /// </summary>
        TransformFeedbackVertex = 0,
        Vertex = 1,
        Geometry = 2,
        TessellationControl = 3,
        TessellationEval = 4,
        Fragment = 5
    }
}
