/*
 * Internal generic response contract that pairs a list of reference-type items with RespMetaDto
 * metadata.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Collections.Generic;

namespace DraveLia.MyProjectName.SevenShift.Dtos;


internal interface IRespBaseDto<T> where T : class
{
    List<T> Data { get; set; }
    RespMetaDto Meta { get; set; }
}
